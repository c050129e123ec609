using System;
using Sydazo.Algorithms;

class LinkedListSample
{
	static void Main()
	{
		LinkedList list = new LinkedList();
		list.Insert("a");
		list.Insert("b");
		Console.WriteLine(list.Locate("b") != null);
	}
}
