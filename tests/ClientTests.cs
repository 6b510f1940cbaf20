/*
 * Runs Client.Lookup against the search page that RegisterSite serves from companies.txt, on the
 * host and port of the SearchUrl setting, and checks the parsed fields.
 */
using System;
using System.Configuration;
using System.Linq;
using Misadex.CvrLookup.Logic;
using Misadex.CvrLookup.Logic.Models;
using Register;
using Xunit;

public class ClientTests
{
    [Fact]
    public void LookupScrapesTheRegistersResults()
    {
        using (new RegisterSite(ConfigurationManager.AppSettings["SearchUrl"]))
        {
            SearchResult result = Assert.Single(new Client().Lookup("Havnegade 3", "5000"));
            Assert.Equal("Havnens Fisk I/S", result.Name);
            Assert.Equal("35551234", result.Code);
            Assert.Equal("Ophørt", result.Status);
            Assert.Equal("Interessentskab", result.Type);
            Assert.Equal(new[] { "Havnegade 3", "5000 Odense C" }, result.Address);
            // A street alone, with no postal code, matches three companies.
            Assert.Equal(3, new Client().Lookup("Vestergade 1", null).Count());
        }
        // The site is closed here, and a blank street is expected to be refused with
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => new Client().Lookup(" ", "8000"));
    }
}
