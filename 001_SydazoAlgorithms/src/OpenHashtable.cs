/*
 * Stores strings in a hash table with separate chaining. Each bucket holds null or the head of a
 * LinkedList chain, and a string's bucket is the absolute value of the hash function's result
 * modulo the bucket count. Insert appends to the end of the chain and refuses duplicates. Delete
 * unlinks the match, and Member scans the chain. Every operation records the bucket it used.
 * Insert, and Member on a hit, also record the node they found or added, and callers read both
 * through LastAccessBucketIndex and LastAccessElement.
 */
using System;
namespace Sydazo.Algorithms
{
	/// <summary>
	///  OpenHashtable
	/// </summary>
	public class OpenHashtable : IDictionary
	{

		/// <summary>
		/// A null slot means an empty bucket.
		/// </summary>
		private LinkedList[] myBuckets;

		/// <summary>
		/// Marks that no bucket has been accessed yet. The state-restoring constructor accepts it
		/// as the lowest allowed index.
		/// </summary>
		private const int myInvalidBucketIndex = -1;

		/// <summary>
		///  バケットの数
		/// </summary>
		private readonly int myBucketsSize;
		
		/// <summary>
		///  ハッシュ関数
		/// </summary>
		private readonly HashFunction myHashFunction;

		/// <summary>
		///  最後にアクセスしたリスト
		/// </summary>
		private LinkedList myLastAccessElement;
		
		/// <summary>
		///  最後にアクセスしたバケットのインデクス
		/// </summary>
		private int myLastAccessBucketIndex;

		/// <summary>
		///  バケット
		/// </summary>
		/// <value/>
		public LinkedList[] Buckets
		{
			get
			{
				// Array.Clone copies only the array, so the caller shares the chain nodes with
				// this table.
				return (LinkedList[])myBuckets.Clone();
			}
		}

		/// <summary>
		///  Insert
		/// </summary>
		public bool Insert(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			int hash, index;
			// With ReferenceHashFunction, "apple" hashes to 5, and 5 buckets give index 0. A hash
			// of Int32.MinValue makes Math.Abs throw OverflowException.
			hash = Math.Abs(myHashFunction(s));
			index = hash % myBucketsSize;

			myLastAccessBucketIndex = index;
			if(myBuckets[index] == null) {
				myBuckets[index] = new LinkedList(s);
				myLastAccessElement = myBuckets[index];
				return true;
			} else if(myBuckets[index].Item == s) {
				myLastAccessElement = myBuckets[index];
				return false;
			}

			// previous trails node so that the last node of the chain is at hand when the loop
			// finishes.
			LinkedList previous, node;
			previous = myBuckets[index];
			node = previous.Next;
			while(node != null) {
				if(node.Item == s) {
					myLastAccessElement = node;
					return false;
				}
				previous = node;
				node = node.Next;
			}

			// New strings go at the end of the chain. previous is the last node once the loop finishes.
			previous.Insert(new LinkedList(s));
			// previous.Insert linked the new node directly after previous, so Next is the node
			// just added.
			myLastAccessElement = previous.Next;
			return true;
		}
		
		/// <summary>
		///  Delete
		/// </summary>
		public bool Delete(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			int hash, index;
			hash = Math.Abs(myHashFunction(s));
			index = hash % myBucketsSize;

			myLastAccessBucketIndex = index;
			if(myBuckets[index] == null) {
				return false;
			}
			
			// Removing the head leaves the second node, or null, as the new head.
			if(myBuckets[index].Item == s) {
				myBuckets[index] = myBuckets[index].Next;
				return true;
			}

			LinkedList previous, node;
			previous = myBuckets[index];
			node = previous.Next;

			while(node != null) {
				if(node.Item == s) {
					// previous.Delete() unlinks the node after previous, which is the match.
					previous.Delete();
					return true;
				}
				previous = node;
				node = node.Next;
			}
	
			return false;
		}

		/// <summary>
		/// On a miss, only the bucket index is updated, and LastAccessElement keeps its earlier
		/// value.
		/// </summary>
		public bool Member(string s)
		{
			if(s == null) {
				throw new ArgumentNullException();
			}

			int hash, index;
			hash = Math.Abs(myHashFunction(s));
			index = hash % myBucketsSize;

			myLastAccessBucketIndex = index;
			for(LinkedList node = myBuckets[index]; node != null; node = node.Next) {
				if(node.Item == s) {
					myLastAccessElement = node;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///  最後にアクセスしたリスト
		/// </summary>
		/// <value/>
		public LinkedList LastAccessElement
		{
			get
			{
				return myLastAccessElement;
			}
		}

		/// <summary>
		///  最後にアクセスしたバケットのインデクス
		/// </summary>
		/// <value/>
		public int LastAccessBucketIndex
		{
			get
			{
				return myLastAccessBucketIndex;
			}
		}

		private static OpenHashtable DontUseSydazoOnly_GetInstance(HashFunction h, LinkedList[] buckets, LinkedList lastAccessElement, int lastAccessBucketIndex)
		{
			// The private constructor checks the hash function, the buckets and the stored index
			// before building the table.
			return new OpenHashtable(h, buckets, lastAccessElement, lastAccessBucketIndex);
		}

		/// <summary>
		///  サンプルハッシュ関数
		/// </summary>
		public static int ReferenceHashFunction(string s)
		{
			return s.Length;
		}

		/// <param name="h">
		///  ハッシュ関数
		/// </param>
		/// <param name="buckets">
		///  ハッシュテーブル
		/// </param>
		/// <param name="lastAccessElement">
		///  最後にアクセスしたリスト
		/// </param>
		/// <param name="lastAccessBucketIndex">
		///  最後にアクセスしたリストがあったバケットのインデクス
		/// </param>
		private OpenHashtable(HashFunction h, LinkedList[] buckets, LinkedList lastAccessElement, int lastAccessBucketIndex)
		{
			if(h == null) {
				throw new ArgumentNullException("ハッシュ関数がnullであってはいけません。");
			}
			if(buckets == null) {
				throw new ArgumentNullException("バケットがnullです。");
			}
			// The stored index must be -1 or a valid position in buckets.
			if(lastAccessBucketIndex < myInvalidBucketIndex || lastAccessBucketIndex >= buckets.Length) {
				throw new ArgumentException("最後にアクセスしたバケットへのインデクスが正しくありません。");
			}

			myHashFunction = h;
			myBuckets = buckets;
			myBucketsSize = buckets.Length;
			myLastAccessBucketIndex = lastAccessBucketIndex;
			myLastAccessElement = lastAccessElement;
		}

		/// <param name="bucketSize">
		///  バケットの数
		/// </param>
		public OpenHashtable(int bucketSize) : this(new HashFunction(ReferenceHashFunction), bucketSize)
		{

		}

		/// <param name="h">
		///  ハッシュ関数
		/// </param>
		/// <param name="bucketSize">
		///  バケットの数
		/// </param>
		public OpenHashtable(HashFunction h, int bucketSize)
		{
			if(h == null) {
				throw new ArgumentNullException("ハッシュ関数がnullであってはいけません。");
			}
			if(bucketSize <= 0) {
				throw new ArgumentOutOfRangeException("テーブルのサイズは1以上の整数であることが必要です");
			}
			myHashFunction = h;
			myBuckets = new LinkedList[bucketSize];
			myBucketsSize = bucketSize;
			// LastAccessElement stays null until an Insert or a successful Member.
			myLastAccessBucketIndex = myInvalidBucketIndex;
		}
	}
}
