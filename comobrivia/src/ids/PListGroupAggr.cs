/*
 * Holds one running aggregate for one panel field inside a group and renders it.
 * PListGroup.UpdateGroupAggregations feeds it a count, minimum, maximum, sum and sum of squares
 * for each record. RD3RenderDifference chooses and formats one of these according to Aggr and
 * writes it with its label.
 */
using System;
namespace com.obrivia.ids
{
	public class PListGroupAggr
	{
		public const int AGGR_NONE=0;
		public const int AGGR_SUM=1;
		public const int AGGR_MIN=2;
		public const int AGGR_MAX=3;
		public const int AGGR_COUNT=4;
		public const int AGGR_MEDIA=5;
		public const int AGGR_MINMAX=6;
		public const int AGGR_SCARTO=7;
		/// <summary>
		/// Sum and Sum2 start as long zero; Sum2 accumulates squared values and is used only for
		/// the deviation.
		/// </summary>
		internal IDVariant Sum=new IDVariant(0L);
		internal IDVariant Min=new IDVariant();
		internal IDVariant Max=new IDVariant();
		internal IDVariant Sum2 = new IDVariant(0L);
		internal int CountNN=0;
		internal string FieldCode;
		internal int FieldIdx;
		internal int Aggr;
		internal IDVariant Label;
		private IDPanel ParentPanel;
		public PListGroupAggr(string fldcd,int fldidx, int aggr, IDVariant label, IDPanel parpan)
		{
			FieldCode=fldcd;
			FieldIdx=fldidx;
			Aggr=aggr;
			Label=label;
			ParentPanel=parpan;
		}
		
		public void RD3RenderDifference(XMLNode parNode)
		{
			// Nothing is rendered for AGGR_NONE.
			if (Aggr==AGGR_NONE) return;
			XMLNode aggr=parNode.AddNewElement("agr");
			IDVariant value=new IDVariant();
			switch (Aggr)
			{
				case AGGR_SUM: value=FormatAggr(Sum);
					break;
				case AGGR_MIN: value=FormatAggr(Min);
					break;
				case AGGR_MAX: value=FormatAggr(Max);
					break;
				case AGGR_COUNT: value=new IDVariant((long)CountNN);
					break;
				case AGGR_MEDIA:
					// The mean is Sum divided by CountNN, shown only when Sum has Type 1, 4 or 2;
					// otherwise "-".
					if (Sum.Type==1 || Sum.Type==4 || Sum.Type==2)
						value=FormatAggr(new IDVariant(IDL.Div(Sum,new IDVariant((long)CountNN))));
					else value=new IDVariant("-");
					break;
				case AGGR_MINMAX: value= new IDVariant(FormatAggr(Min).stringValue()+"-"+FormatAggr(Max).stringValue());
					break;
				case AGGR_SCARTO:
					if (Sum.Type==1 || Sum.Type==4 || Sum.Type==2)
					{
						// Population deviation from the running sums: values 2 and 4 give n 2, Sum
						// 6 and Sum2 20, so sqrt(40-36)/2 = 1, and the output is the mean 3
						// followed by "+-2".
						double sd=Math.Sqrt((CountNN*Sum2.dblValue() - Sum.dblValue()* Sum.dblValue()))/CountNN;
						value=new IDVariant(FormatAggr(IDL.Div(Sum,new IDVariant((long)CountNN))).stringValue()+"+-"+(2.0*sd));
					}
					else
						value=new IDVariant("-");
					break;
			}
			// A default label is stored in Label on the first render and reused after that.
			if (IDL.IsNull(Label))
			{
				switch (Aggr)
				{
					case AGGR_SUM: Label=new IDVariant("Sum: ");
						break;
					case AGGR_MIN: Label=new IDVariant("Min: ");
						break;
					case AGGR_MAX: Label=new IDVariant("Max: ");
						break;
					case AGGR_COUNT: Label=new IDVariant("Num: ");
						break;
					case AGGR_MEDIA: Label=new IDVariant("Med: ");
						break;
					case AGGR_MINMAX: Label=new IDVariant("Min-Max: ");
						break;
					case AGGR_SCARTO: Label=new IDVariant("Med+-2Stdev: ");
						break;
				}
			}
			string val=Label.stringValue()+value.stringValue();
			aggr.SetAttribute("shw",val);
			aggr.SetAttribute("fid", FieldIdx.ToString());
		}

		/// <summary>
		/// Values of the listed types are returned as they are. Other values are formatted with the
		/// field's Mask, or with the visual style mask when Mask is empty, which also keeps arrot
		/// on.
		/// </summary>
		public IDVariant FormatAggr(IDVariant aggr)
		{
			// Non alloca le copie interne per non appesantire l'aggiornamento
			if (aggr.Type==6 || aggr.Type==3
				|| aggr.Type==86400000L || aggr.Type==0
				|| aggr.Type==5 || aggr.Type==25569L)
				return aggr;
			PField fld=ParentPanel.Fields[FieldIdx];
			int visualStyle=fld.VisualStyle;
			string cmask=ParentPanel.VS.Mask(visualStyle);
			bool arrot=true;
			if (!fld.Mask.Equals(""))
			{
				cmask=fld.Mask;
				arrot=false;
			}
			// With mask "=" or EditorType 1, the value is returned unformatted.
			if (!cmask.Equals("=") && fld.EditorType!=1)
			{
				IDVariant outVar = new IDVariant();
				IDVariant fmask = new IDVariant();
				IDVariant align = new IDVariant();
				fld.GetClientMask(outVar, fmask, aggr, cmask, aggr.stringValue(),align,false, arrot);
				return outVar;
			}
			else return aggr;
		}
	}
}
