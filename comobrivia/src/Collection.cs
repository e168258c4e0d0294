/*
 * Wraps an ArrayList, adding typed getters that cast the stored object, plus add, remove-last and
 * clear; GetNative returns that same list, so changes made through it show here too.
 */
using System;
using System.Collections;

namespace com.obrivia{
	public class Collection{
		private ArrayList coll;

		public Collection(){
			coll = new ArrayList();
		}

		/// <summary>
		/// The given list is kept by reference, not copied.
		/// </summary>
		public Collection(ArrayList c){
			coll = c;
		}

		public ArrayList GetNative(){
			return coll;
		}

		public void Add(Object obj){
			coll.Add(obj);
		}

		public Object Get(int Index){
			return coll[Index];
		}

		public String GetString(int Index){
			return (String)coll[Index];
		}

		public int GetInteger(int Index){
			return (int)coll[Index];
		}

		public void RemoveLast(){
			// On an empty list the index is -1, so RemoveAt throws ArgumentOutOfRangeException.
			coll.RemoveAt(coll.Count - 1);
		}

		public void Clear(){
			coll.Clear();
		}

		public int Count(){
			return coll.Count;
		}
	}
}
