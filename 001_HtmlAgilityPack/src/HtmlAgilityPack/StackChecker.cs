using System.Runtime.InteropServices;
using System;

namespace HtmlAgilityPack
{
	/// <summary>
	/// Helper class to retrieve stack usage.
	/// </summary>
	public class StackChecker
	{
		/// <summary>
		/// 64 KB always kept free on top of the requested count.
		/// </summary>
		private const long STACK_RESERVED_SPACE = 65536L;

		[DllImport("kernel32.dll")]
		static extern int VirtualQuery(IntPtr lpAddress, ref MEMORY_BASIC_INFORMATION lpBuffer, int dwLength);
		private struct MEMORY_BASIC_INFORMATION
		{
			internal IntPtr BaseAddress;
			internal IntPtr AllocationBase;
			internal uint AllocationProtect;
			internal UIntPtr RegionSize;
			internal uint State;
			internal uint Protect;
			internal uint Type;
		}

		/// <summary>
		/// Check is in the current thread sufficient stack space present.
		/// </summary>
		/// <param name="bytes">Byte count to test.</param>
		/// <returns>Result of test.</returns>
		public unsafe static bool HasSufficientStack(long bytes)
		{
			MEMORY_BASIC_INFORMATION mem_basic_info = new MEMORY_BASIC_INFORMATION();

			unsafe
			{
				// One page below a local still lies within the thread's stack region, so
				// VirtualQuery describes that region.
				IntPtr p = new IntPtr((long)&mem_basic_info - 4096);
				VirtualQuery(p, ref mem_basic_info, sizeof(MEMORY_BASIC_INFORMATION));
				// The stack grows toward lower addresses and AllocationBase is the bottom of the
				// stack region, so this difference is the room left. For example, 200000 bytes
				// free with bytes = 100000 gives 200000 > 165536, which is true.
				return (p.ToInt64() - mem_basic_info.AllocationBase.ToInt64()) > (bytes + STACK_RESERVED_SPACE);
			}
		}
	}
}
