
namespace com.obrivia.idre.pdf
{
	/// <summary>
	/// Plain pair of double measurements, cx across and cy down.
	/// </summary>
	public class CDblSize
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CDblSize(double a, double b)
		{
			cx = a;
			cy = b;
		}
		
		// VARIABLES

		/// <summary>
		/// The x-measurement of this size.
		/// </summary>
		internal double cx;

		/// <summary>
		/// The y-measurement of this size.
		/// </summary>
		internal double cy;
	}
}
