/*
 * Entry point that passes the command-line arguments and standard input to Host.Run.
 */
using System;

namespace Start
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Host.Run(args, Console.In);
		}
	}
}
