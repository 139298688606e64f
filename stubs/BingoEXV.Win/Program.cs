// Stand-in for the BingoEXV.Win application, which can't be had here: it only says that it started, and where.
using System;

namespace BingoEXV.Win
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("BingoEXV.Win started in " + Environment.CurrentDirectory);
        }
    }
}
