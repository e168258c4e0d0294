/*
 * Describes one collection of a document: its index, names, visibility flags, the PKColl and
 * FKColl lists, and IOT strings that start empty.
 */
using System;
using System.Collections;


namespace com.obrivia.doc
{
	//Catch va Class Collection direttamente dal db
	[Serializable()] public sealed class DOMDColl
	{
	public int		Index;
	public string	ChildrenName;
	public string	Name;
	public bool		Transient;
	public bool		Visible;
    public bool IOTMultiplicityNM;
	public	ArrayList	PKColl	= new ArrayList();
	public	ArrayList	FKColl	= new ArrayList();
	public	String	IOTData="";
	public	String	IOTCode="";
	}

 }
