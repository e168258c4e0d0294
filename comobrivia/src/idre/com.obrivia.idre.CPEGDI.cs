using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace com.obrivia.idre
{
	[Serializable]
	public class CPEGDI : CPEBase
	{
		internal Graphics      dc				= null;
		internal int           BorderWidth		= 15;
		internal int           BorderHeight		= 15;

		public CPEGDI()
		{
		}

		public CPEGDI( long hWnd )
		{
			this.dc           = null;
			this.PrintingPage = null;
			Device            = 0;
		}

		public virtual void OnPaint( Graphics g )
		{
			RenderPage();
		}

    public override bool StartDocument()
    {
			return true;
		}

    public override bool EndDocument()
    {
      bool lResult = true;
      return lResult;
    }

		public override void PrintPage(APage Pg)
		{
		}

		public override bool RenderPage()
		{
			// Hardcopy calls this function 'RenderPage'.
			// When just rendering the preview we end up here as well!
			if ( (null != PrintingPage) && (RefreshSpanDiv == true) ) 
			{	// If we do not clear the DIV spans, the spans are cluttering in memory.
				// Span and DIV regions are rebuilt only when a page is set and a refresh was
				// requested; the flag is cleared so the next render skips the rebuild.
				CreateAllSpanDiv();
				RefreshSpanDiv = false;
			}
			if( false == base.RenderPage() )
			{
		 		return false;  // CPEBase::RenderPage() says wrong page to print
			}
			return true;
		}

		public override void Reset() 
		{	// this method is called after controller global variables have been (re)created
			base.Reset();
			DeleteAllSpanDiv();
		}


		public override void PrintBox(ARptBox Box)
		{
		}


		public virtual void DrawBorder( ARptBox Box, CFloatRect r )
		{
   }

	
		public override void SetZoomLevel(int newZoomLevel)
		{
		}


		public override Size GetPageSize()
		{
			Size lSize = new Size(0, 0);
			return lSize;
		}


		public override float FromPhysicalToPoints( int mminch )
		{
			float point = base.FromPhysicalToPoints(mminch);
			// Converts a base point value to 96-dpi screen pixels: 72 points per inch mapped to 96
			// pixels, so 72 pt gives 96 px and 36 pt gives 48 px.
			float pixel = (point / 72.0f) * 96.0f;
			return pixel;
		}


		public override int FromPointsToPhysical( float pixel )
		{
			// Inverse of the conversion above, turning pixels back into points before the base
			// conversion, so 96 px becomes 72 pt.
			float point = (pixel / 96.0f) * 72.0f;
			return base.FromPointsToPhysical(point);
		}


		public virtual void RenderImage(Image Img, CFloatRect ImgRect)
		{
			// Coordinates and size are truncated to whole pixels, so fractional parts are dropped.
			// The call needs dc to be set first.
			dc.DrawImage(Img, (int) ImgRect.left(), (int) ImgRect.top(),
						  (int) ImgRect.width, (int) ImgRect.height);
		}

	}
}
