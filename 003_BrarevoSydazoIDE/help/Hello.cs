using System;

class Hello
{
	static void Main()
	{
		int[] a = { 3, 1, 2 };
		for (int i = 0; i < a.Length; i++)
		{
			Console.WriteLine(a[i]);
		}
	}
}
