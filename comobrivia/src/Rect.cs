/*
 * A plain mutable rectangle of four integer fields, left and top position plus width and height,
 * which can be copied through ICloneable.
 */
using System;

namespace com.obrivia
{
  [Serializable]
  //========================================
  //
  public sealed class Rect : System.ICloneable
  //
  //========================================
  {
		//Fields
		public  int             Left;
		public  int             Top;
		public  int             Width;
		public  int             Height;
		//
		//
		//Methods
		public  object Clone()
		{
			Rect        Result = new Rect();

			Result.Left = Left;
			Result.Top = Top;
			Result.Width = Width;
			Result.Height = Height;
			//
			return( Result );
		}

  }
}
