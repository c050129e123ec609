/*
 * Exercises the data structures from Algorithms.dll with small inputs that can be traced by hand,
 * checking exact positions, cells and tree shapes rather than only membership. Each test builds
 * its own structure, so the tests share no state. The last test compiles a one-line program
 * against Algorithms.dll and runs ReferenceResolver.exe on it in a separate application domain, to
 * check which libraries are copied beside the program.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Sydazo.Algorithms;
using Xunit;

namespace SydazoIDE.Tests
{
	public class AlgorithmsTests
	{
		[Fact]
		public void LinkedListInsertsAfterTheNodeFindsLocatesAndDeletes()
		{
			// Find counts the head as position 1, and Insert puts the new node right after the
			// node it is called on, so after these two calls the order is head, "a", "c".
			LinkedList head = new LinkedList();
			head.Insert("c");
			head.Insert("a");
			// Inserting after position 2 ("a") gives head, "a", "b", "c".
			head.Find(2).Insert("b");
			Assert.Equal("a", head.Find(2).Item);
			Assert.Equal("b", head.Find(3).Item);
			Assert.Equal("c", head.Find(4).Item);
			Assert.Same(head.Find(3), head.Locate("b"));
			Assert.Null(head.Locate("x"));
			head.Delete("b");
			Assert.Equal("c", head.Find(3).Item);
			// After "b" is removed only three nodes remain, so position 5 is past the end and must
			// throw.
			Assert.Throws<ArgumentOutOfRangeException>(() => head.Find(5));
		}

		[Fact]
		public void OpenHashtableChainsCollidingWords()
		{
			// With three buckets the assertions expect "ab" and "cd" to share bucket 2, so "cd" is
			// chained onto that bucket, and the duplicate is refused after visiting it.
			OpenHashtable table = new OpenHashtable(3);
			Assert.True(table.Insert("ab"));
			Assert.True(table.Insert("cd"));
			Assert.False(table.Insert("cd"));
			Assert.Equal(2, table.LastAccessBucketIndex);
			Assert.True(table.Member("cd"));
			Assert.True(table.Delete("ab"));
			Assert.False(table.Member("ab"));
			Assert.True(table.Member("cd"));
			Assert.False(table.Delete("ab"));
		}

		[Fact]
		public void ClosedHashtableProbesPastDeletedCellsAndRefusesDuplicatesAndOverflow()
		{
			// This table has the same hash and size as the open one: "ab" lands in its home cell
			// 2, while "cd" also hashes to 2, so its probe wraps round to cell 0.
			ClosedHashtable table = new ClosedHashtable(3);
			Assert.True(table.Insert("ab"));
			Assert.True(table.Insert("cd"));
			ClosedHashtable.Cell[] cells = table.Cells;
			Assert.Equal("ab", cells[2].Word);
			Assert.Equal(2, cells[2].HashValue);
			Assert.Equal("cd", cells[0].Word);
			Assert.Equal(ClosedHashtable.CellState.Occupied, cells[0].CellState);

			// Deleting "ab" leaves cell 2 marked as deleted rather than empty, so Member and the
			// duplicate check for "cd" still probe past it to cell 0.
			Assert.True(table.Delete("ab"));
			Assert.True(table.Member("cd"));
			Assert.False(table.Insert("cd"));
			// A new word may reuse a deleted cell: "ef" goes into cell 2, "g" fills the last free
			// cell, and "h" finds no room.
			Assert.True(table.Insert("ef"));
			Assert.Equal("ef", table.Cells[2].Word);
			Assert.True(table.Insert("g"));
			Assert.False(table.Insert("h"));
			Assert.Throws<ArgumentNullException>(() => table.Insert(null));

			// a hash function may give a negative value: the probe starts at its absolute value
			ClosedHashtable negative = new ClosedHashtable(s => -s.Length, 3);
			// The hash of "ab" is -2, so the probe starts at cell 2; "cd" gets the same start but
			// finds only "ab" there, so Member is false.
			Assert.True(negative.Insert("ab"));
			Assert.Equal("ab", negative.Cells[2].Word);
			Assert.True(negative.Member("ab"));
			Assert.False(negative.Member("cd"));
			Assert.True(negative.Delete("ab"));
		}

		[Fact]
		public void BinarySearchTreeDeletesANodeWithTwoChildren()
		{
			// The root node stays empty and the tree hangs off its Right, so 50 is root.Right and
			// 30 is its left child, with children 20 and 40 and with 35 under 40.
			BinarySearchTreeNode root = new BinarySearchTreeNode();
			foreach(int n in new int[] { 50, 30, 70, 20, 40, 35 }) {
				root.Insert(n);
			}
			Assert.Equal(40, root.Search(40).Value);
			// Deleting 30, which has two children, is expected to move 20 into its place and hang
			// the 40 subtree on 20's right.
			Assert.True(root.Delete(30));
			Assert.Null(root.Search(30));
			Assert.Equal(20, root.Right.Left.Value);
			Assert.Equal(40, root.Right.Left.Right.Value);
			Assert.Equal(35, root.Right.Left.Right.Left.Value);
			Assert.False(root.Delete(30));
		}

		/// <summary>
		/// The four orders force, in turn, a single right rotation, a single left rotation, a
		/// left-right rotation and a right-left rotation. Each must end with 2 above 1 and 3, and
		/// with a height of 2 at the top.
		/// </summary>
		[Theory]
		[InlineData(3, 2, 1)]
		[InlineData(1, 2, 3)]
		[InlineData(3, 1, 2)]
		[InlineData(1, 3, 2)]
		public void AvlTreeStaysBalancedThroughEachRotation(int a, int b, int c)
		{
			AvlTreeNode root = new AvlTreeNode();
			root.Insert(a);
			root.Insert(b);
			root.Insert(c);
			Assert.Equal(2, root.Right.Value);
			Assert.Equal(1, root.Right.Left.Value);
			Assert.Equal(3, root.Right.Right.Value);
			Assert.Equal(2, root.Right.Height);
		}

		[Fact]
		public void ReferenceResolverCopiesOnlyReferencedLibraries()
		{
			// A fresh folder for each run keeps files left from an earlier run from passing the
			// existence checks.
			string dir = Path.Combine(Path.GetTempPath(), "resolver" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string here = AppDomain.CurrentDomain.BaseDirectory;
			CompilerParameters param = new CompilerParameters(new string[] { Path.Combine(here, "Algorithms.dll") }, Path.Combine(dir, "prog.exe"));
			param.GenerateExecutable = true;
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(param,
				"class P { static void Main() { new Sydazo.Algorithms.LinkedList(); } }");
			Assert.False(results.Errors.HasErrors);

			// The resolver runs in its own domain, and unloading that domain releases the
			// assemblies it loaded.
			AppDomain domain = AppDomain.CreateDomain("resolver");
			// The program references only Algorithms, so of the two names given only
			// Algorithms.dll should be copied.
			domain.ExecuteAssembly(Path.Combine(here, "ReferenceResolver.exe"), new string[] { param.OutputAssembly, "Algorithms", "SydazoIDE.Tests" });
			AppDomain.Unload(domain);

			Assert.True(File.Exists(Path.Combine(dir, "Algorithms.dll")));
			Assert.False(File.Exists(Path.Combine(dir, "SydazoIDE.Tests.dll")));
		}
	}
}
