/*
 * Holds one master layout of a CBook: its page settings, its size and its CRptBox list. SetRect
 * and GetRect store Width and Height in the book's internal units and convert them through the
 * book. bBox finds a box by list position or by code. IsChildOf tells whether an object is this
 * master, one of its boxes or a span of one of those boxes.
 */
using System;
using System.Collections;
namespace com.obrivia.idre
{
    #region Classe CMastro ---------
    [Serializable()]
    public sealed class CMastro
    {
        /// <summary>
        /// Selector values for SetRect and GetRect; any other index is ignored on set and reads as
        /// 0.
        /// </summary>
        private const int RECT_WIDTH = 3;
        private const int RECT_HEIGHT = 4;

        internal int MastroID;	    // ID del mastro
        internal CBook Parent;	    //books a cui appartiene
        internal int PageType;		//A3 stamp, ecc...	1
        internal int Width;			//Dimensioni della master box
        internal int Height;
        internal int UM;			//A3 stamp, ecc...	1millimetri - 2pollici
        internal int Orientation;	//A3 stamp, ecc...	1normale - 2landscape
        internal int FitMode;		//A4 stamp, ecc...	1preserve aspect ratio - 2fill box - 3center   
        /// <summary>
        /// CRptBox entries of this master, addressed by position in bBox and walked by IsChildOf.
        /// </summary>
        internal ArrayList BoxList = new ArrayList();
        //konstruktor
        public CMastro()
        {
            MastroID = 0;
            Parent = null;
            PageType = 1;
            Width = 0;
            Height = 0;
            UM = 1;
            Orientation = 1;
            FitMode = 1;
        }
        //vrne id 
        public int GetID()
        {
            return MastroID;
        }
        //Vrne starša
        public CBook GetBook()
        {
            return Parent;
        }
        //vrne dimenzijo
        public IDVariant UBox()
        {
            // Box count wrapped as a long IDVariant; it is the upper bound for positional bBox
            // lookups.
            return new IDVariant((long)BoxList.Count);
        }
        public CRptBox bBox(IDVariant IndexOrCode)
        {
            // When Type is 1 the value is read with intValue as a zero-based position, and an
            // out-of-range position returns null.
            if (IndexOrCode.Type == 1)
            {
                if (IndexOrCode.intValue() >= 0 && IndexOrCode.intValue() < BoxList.Count)
                    return (CRptBox)BoxList[IndexOrCode.intValue()];
                else
                    return null;
            }
            else if (IndexOrCode.Type == 5)
            {
                // When Type is 5 the value is a code looked up in the map held two parents up, so
                // Parent and its Parent must be set; an unknown code returns null.
                if (Parent.Parent.Code2IndexMap.ContainsKey(IndexOrCode.stringValue()))
                    return (CRptBox)Parent.Parent.FindObjByID(Parent.Parent.Code2IndexMap[IndexOrCode.stringValue()]);
                return null;
            }
            else
                return null;
        }
        //set the rect
        public void SetRect(int RectIdx, double newVal)
        {
            switch (RectIdx)
            {
                case RECT_WIDTH:
                    // Parent converts the caller's value into the internal units kept here, so
                    // Parent must be set before this is called.
                    Width = Parent.ConvertToInternalValue(newVal);
                    break;
                case RECT_HEIGHT:
                    Height = Parent.ConvertToInternalValue(newVal);
                    break;
                default:
                    //Do Nothing
                    break;
            }
        }

        //get the rect
        public double GetRect(int RectIdx)
        {
            switch (RectIdx)
            {
                case RECT_WIDTH:
                    return Parent.ConvertFromInternalValue(Width);
                case RECT_HEIGHT:
                    return Parent.ConvertFromInternalValue(Height);
                default:
                    return 0;
            }
        }
        //6.5 memento
        public bool IsChildOf(object Cobj)
        {
            // Searches only one level of boxes and their direct spans; the master itself also
            // counts as a match.
            if (Cobj == this)
                return true;
            for (int i = 0; i < BoxList.Count; i++)
            {
                CRptBox bx = (CRptBox)BoxList[i];
                if (bx == Cobj)
                    return true;
                for (int j = 0; j < bx.SpanList.Count; j++)
                {
                    CRptSpan span = (CRptSpan)bx.SpanList[j];
                    if (span == Cobj)
                        return true;
                }
            }
            return false;
        }

    }

    #endregion
}
