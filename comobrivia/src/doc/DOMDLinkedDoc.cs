using System;

namespace com.obrivia.doc
{
	//Documento collegato ad un altro
	[Serializable()] public sealed class DOMDLinkedDoc
	{
		private string DocumentClass;
		private string Name;	//Nome della proprieta collegata a questo documento
		/// <summary>
		/// Entry i of SrcProp pairs with entry i of DstProp; both arrays have NumProp entries.
		/// </summary>
		private int[] SrcProp;
		private int[] DstProp;
	public DOMDLinkedDoc(string DocClass, int NumProp)
	{
	 DocumentClass=DocClass;
	 SrcProp=new int[NumProp];
	 DstProp=new int[NumProp];
	}
	//Set method
	public void SetLinkedProp(int idx, int src, int dst)
	{
	SrcProp[idx]=src;
	DstProp[idx]=dst;
	}
	public void SetName(string name)
	{
	Name=name;
	}
	//Get Method
	public string GetDocumentClass() {return DocumentClass;}
	public string GetName()  {return Name;}
	public int GetNumProp() {return SrcProp.Length;}
	public int GetSrcProp(int idx) {return SrcProp[idx];}
	public int GetDstProp(int idx) {return DstProp[idx];}
	}

}
