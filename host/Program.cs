// The start: what Unity's player did. It reads the device's commands from standard input, one a line.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
