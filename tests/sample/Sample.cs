using System;
using Sydazo.Algorithms;

// The program the debugger tests debug (tests/DebuggerTests.cs names its lines).
class Sample
{
	static int Twice(int n)
	{
		return n * 2;
	}
	static void Main()
	{
		int[] numbers = { 3, 1, 4 };
		LinkedList list = new LinkedList("a");
		list.Insert("b");
		BinarySearchTreeNode tree = new BinarySearchTreeNode(5);
		tree.Insert(2);
		ClosedHashtable table = new ClosedHashtable(3);
		table.Insert("x");
		int sum = Twice(numbers[0]);
		Console.WriteLine(sum);
		if (System.IO.File.Exists("throw"))
			throw new InvalidOperationException("thrown by the sample");
	}
}
