/*
 * Defines a serializable graphing base class whose three virtual methods each return an empty
 * string here, so a subclass must override them to produce output.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using com.obrivia.ids;
using System.Drawing.Imaging;

namespace com.obrivia.ids
{
	[Serializable()]
	public class GraphicServer
	{
		private const int PAN_OFFS_X = 150;
		private const int PAN_OFFS_Y = 360;
		private const int PAN_OFFS_PAGEY = 300;

		/// <summary>
		/// Takes the graph data as a cached row set plus column labels; this version ignores every
		/// argument.
		/// </summary>
		public virtual string GetGraphRS(DTTEngine DTTObj, string GraphCode, IDCachedRowSet RS, string[] ColLabels, string BaseDir)
		{
			return("");
		}

		public virtual string ClearGraph(DTTEngine DTTObj, string GraphCode, string BaseDir) 
		{
			return("");
		}

		/// <summary>
		/// Takes the graph data from an IMDBObj instead of a row set; this version also returns an
		/// empty string.
		/// </summary>
		public virtual string GetGraphIMDB(DTTEngine DTTObj, string GraphCode, IMDBObj IMDB, int IMDBDataSource, string[] ColLabels, string BaseDir) 
		{
			return("");
		}
	}
}
