using System;
using Sydazo.Algorithms;

// The program the debugger and IDE tests debug (tests/IdeDebugTests.cs names its lines).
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
		AvlTreeNode avl = new AvlTreeNode(); avl.Insert(7); avl.Insert(3);
		OpenHashtable open = new OpenHashtable(3); open.Insert("y");
		int[] zeros = new int[5]; int Sum = sum; for (int i = 0; i < 1; i++) { } for (int i = 0; i < 1; i++) { } // locals alike but for case, and one name twice
		if (System.IO.File.Exists("sleep"))
			System.Threading.Thread.Sleep(60000);
		if (System.IO.File.Exists("throw"))
			throw new InvalidOperationException("thrown by the sample");
	}
}
