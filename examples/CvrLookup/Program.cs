// Looks up the companies at an address (and postal code) in the stand-in register: dotnet run -- "Vestergade 1" 8000
using System;
using System.Configuration;
using System.Linq;
using Misadex.CvrLookup.Logic;
using Misadex.CvrLookup.Logic.Models;
using Register;

using (new RegisterSite(ConfigurationManager.AppSettings["SearchUrl"]))
{
    foreach (SearchResult result in new Client().Lookup(args.ElementAtOrDefault(0), args.ElementAtOrDefault(1)))
    {
        Console.WriteLine("{0}, CVR {1}, {2}, {3}: {4}", result.Name, result.Code, result.Type, result.Status, string.Join(", ", result.Address));
    }
}
