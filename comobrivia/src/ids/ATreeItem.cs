/*
 * Builds tree nodes from one template item: a plain item adds a single fixed node, while an item
 * with a query adds one node per recordset row. UpdateItem adds or refreshes this item's nodes
 * under a parent node, FillTree turns rows into nodes, and Expand lets the child items (ItemList)
 * and any Derived item fill a node when it is first opened. Query objects are cached per parent
 * node by GetQuery, and each node keeps its row bookmark in Tag. SetIMDB uses that bookmark to
 * select the row behind a node, then climbs to the enclosing items so their rows are selected as
 * well.
 */
using System;
using System.Collections;
using System.Text;
namespace com.obrivia.ids
{
	[Serializable]
	public sealed class ATreeItem
	{
		public string Tooltip="";
		public string Name="";
		public string Image="";
		/// <summary>
		/// UpdateItem only tests the bit with value 2, which -1 sets.
		/// </summary>
		public int RoleFlags=-1; // All Roles
		/// <summary>
		/// Child item templates are indexed from 1; slot 0 stays empty and every loop starts at 1.
		/// </summary>
		internal ATreeItem[] ItemList=new ATreeItem[0];
		public ArrayList PKColumns=new ArrayList();
		public string HashKey="";
		internal ADynQuery QueryObj;
		[NonSerialized]
		internal IDConnection iCN;
		internal string iSQL;
		
		/// <summary>
		/// Counter appended to ItemIndex to form node keys. It only grows, so each new node gets a
		/// fresh key: with iSeq 4, two rows give keys ending in 5 and 6.
		/// </summary>
		internal int iSeq;
		/// <summary>
		/// Holds one ADynQuery per parent node key, with "." for the root, filled by GetQuery.
		/// </summary>
		internal Hashtable QueryList=new Hashtable();
		public ATreeItem Parent;
		public ATreeItem Derived;
		public bool HasTooltip;
		public string ItemIndex;
		public string iGuid;
		public string iQueryGuid;
		/// <summary>
		/// -1 means no in-memory table, which HasQuery reads as a plain item without a query.
		/// </summary>
		internal int iIMDBTable=-1;
		public ATree TreeObj;
		public string ClassName;

		public void SetItemCount(int n)
		{
			// Allocates n+1 slots so children sit at 1..n. Even n=0 leaves Length 1, which later
			// marks this item's nodes as expandable.
			ItemList= new ATreeItem[n+1];
			for(int i=1; i<ItemList.Length; i++)
				ItemList[i]= new ATreeItem();
		}

		public void SetItem(int n,ATreeItem i)
		{
			ItemList[n]=i;
		}

		public void SetQuery(StringBuilder SQL, IDConnection CN, WebEntryPoint w, 
			string guid)
		{
			iSQL=SQL.ToString();
			iCN=CN;
			iQueryGuid=guid;
		}

		public void AddPK(string ColCode)
		{
			PKColumns.Add(ColCode);
		}

		public void SetIMDBTable(int TblIdx)
		{
			iIMDBTable=TblIdx;
		}

		public bool HasQuery()
		{
			return iIMDBTable!=-1;
		}

		public void UpdateItem(WebEntryPoint w, ATreeNode pNode, bool ForceRefresh)
		{

			// Without the role bit 2, a DTT message is logged and no node is built or refreshed.
			if((RoleFlags&2) == 0) 
			{
				w.DTTObj.AddMsg(3, iGuid, 110, "ATreeItem.UpdateItem", "Can't update (item invisible for current role)");
				return;
			}

			string ix;
			ATreeNode n;
			// Simple item
			if(!HasQuery()) 
			{
				ix=ItemIndex+iSeq;
				// Reuses the node made with the current sequence number, but only if it hangs
				// under the same parent.
				n=TreeObj.GetNode(ix);
				if(n!=null && n.Parent!=pNode) 
				{
					n=null;
				}
				if(n==null) 
				{
					// Increments before building the key, so the new node never takes the key of
					// the node found under a different parent.
					iSeq++;
					ix=ItemIndex+iSeq;
					n=new ATreeNode();
					n.Key=ix;
					n.Image=Image;
					if(pNode==null)
						n.HashKey=HashKey;
					else
						n.HashKey=pNode.HashKey+HashKey;
					n.Name=Name;
					n.Tooltip=Tooltip;
					n.CanBeChecked=true;
					n.TreeObj=TreeObj;
					n.Parent=pNode;
					// The node counts as already expanded, that is a leaf, when this item has no
					// child items and no Derived item.
					n.AlreadyExpanded=!(ItemList.Length>0 || Derived!=null);
					TreeObj.AddNode(n);
				}
				else
				{
					// Node already exists
					if(ForceRefresh && n.AlreadyExpanded)
					{
						// A forced refresh of an opened node drops its children and rebuilds them
						// from the child items.
						n.RemoveChildren();
						// Fill item also
						for(int i=1; i<ItemList.Length; i++)
							ItemList[i].UpdateItem(w, n, true);
					}
				}
			}
			else
			{
				bool fl=false;
				GetQuery(pNode, w);
				if(!QueryObj.RS.IsOpen())
				{
					fl=true;
				}
        
				// Update query params
				bool fl2=QueryObj.UpdateParam(w, ForceRefresh? true: fl);
				// Refills when the recordset was closed or when UpdateParam reports a change.
				// UpdateParam is told to force when either ForceRefresh or the closed recordset
				// requires it.
				fl=fl? true: fl2;
        
				if(fl)
				{
					// Refill tree
					if(pNode==null)
					{
						// At root level, old nodes of this item are found by comparing the first
						// six key characters with ItemIndex. They are gathered in a separate list
						// so removal happens outside the enumeration of TreeObj.Nodes.
						ArrayList sa=new ArrayList();
						IEnumerator iter=TreeObj.Nodes.GetEnumerator();
						while(iter.MoveNext())
						{
							n=(ATreeNode)(iter.Current);
							if(n.Key.Substring(0, 6).Equals(ItemIndex))
							{
								sa.Add(n);
							}
						}
						iter=sa.GetEnumerator();
						while(iter.MoveNext())
						{
							n=(ATreeNode)(iter.Current);
							TreeObj.RemoveNode(n);
						}
					}
					FillTree(w, pNode);
				}
			}
		}

		/// <summary>
		/// Turns each row into a node under pNode. Column 1 gives the name, and the last column
		/// gives the tooltip when HasTooltip is set. Optional ICON, HASH, BADGE and CLASSNAME
		/// columns override the defaults when non-empty, and CANCHECK makes any non-zero value
		/// checkable.
		/// </summary>
		public void FillTree(WebEntryPoint w, ATreeNode pNode)
		{
			if(QueryObj.FindData(w, "Tree item "+ Name))
			{
				// An exception ends the loop quietly, and nodes added before it stay in the tree.
				try
				{
					while(!QueryObj.RS.EOF())
					{
						iSeq++;
						string nKey= ItemIndex+iSeq;
						ATreeNode nNode=new ATreeNode();

						nNode.Key=nKey;
						// The recordset bookmark is kept in Tag so SetIMDB can return to this row
						// later.
						nNode.Tag=QueryObj.RS.BookMark();
						nNode.AlreadyExpanded=!(ItemList.Length>0 || Derived!=null);
						nNode.Name=QueryObj.RS.Get(1).stringValue();
						nNode.Image=Image;
						nNode.CanBeChecked=true;
						nNode.Parent=pNode;
						nNode.TreeObj=TreeObj;
						nNode.ClassName=ClassName;
						if(HasTooltip)
						{
							nNode.Tooltip=QueryObj.RS.Get(QueryObj.RS.GetNumFields()).stringValue();
						}
						if(QueryObj.RS.findColumn("ICON")!=-1)
						{
							// If specified, overwrite node icon
							string s=QueryObj.RS.Get("ICON").stringValue();
							if(s.Length>0) nNode.Image=s;
						}
						nNode.HashKey="";
						if(QueryObj.RS.findColumn("HASH")!=-1)
						{
							// If specified, overwrite node hash key
							string s=QueryObj.RS.Get("HASH").stringValue();
							if(s.Length>0) nNode.HashKey=s;
						}

						if(QueryObj.RS.findColumn("CANCHECK")!=-1)
						{
							// If specified, overwrite node check ability
							IDVariant s=QueryObj.RS.Get("CANCHECK");
							nNode.CanBeChecked=(s.intValue()!=0);
                  
						}

						// With no HASH value, the key is derived from the PKColumns values of the
						// current row.
						if(nNode.HashKey.Equals(""))
						{
							nNode.HashKey=QueryObj.GetHashKey(PKColumns);
						}
						if(QueryObj.RS.findColumn("BADGE")!=-1)
						{
							// If specified, overwrite node badge
							string s=QueryObj.RS.Get("BADGE").stringValue();
							if(s.Length>0) nNode.Badge=s;
						}
						if(QueryObj.RS.findColumn("CLASSNAME")!=-1)
						{
							// If specified, overwrite node class name
							string s=QueryObj.RS.Get("CLASSNAME").stringValue();
							if(s.Length>0) nNode.ClassName=s;
						}

						TreeObj.AddNode(nNode);
						QueryObj.RS.MoveNext();
					}
				}
				catch(Exception)
				{
					// Nothing to do if exception encountered...
				}
			}
		}

		/// <summary>
		/// Runs once per node. It first positions the query rows for the node's branch, then lets
		/// each child item add its nodes under n. A Derived item makes this item repeat itself one
		/// level deeper.
		/// </summary>
		public void Expand(WebEntryPoint w, ATreeNode n)
		{
			if(n.AlreadyExpanded) return;

			// Set IMDB table
			SetIMDB(n, w);

			// Fill item
			for(int i=1; i<ItemList.Length; i++)
				ItemList[i].UpdateItem(w, n, false);

			// Handle derived item
			if(Derived!=null)
				UpdateItem(w, n, false);
		}

		/// <summary>
		/// Selects the row behind node n into the form's IMDB, then climbs the tree. With Derived,
		/// it goes to the nearest ancestor whose key starts with Derived.Parent's ItemIndex;
		/// otherwise it goes to Parent for n.Parent, so enclosing query rows are selected too.
		/// Positioning errors are ignored.
		/// </summary>
		public void SetIMDB(ATreeNode n, WebEntryPoint w)
		{
			if(HasQuery())
			{
				GetQuery(n.Parent, w);
				try
				{
					QueryObj.RS.absolute(n.Tag);
					QueryObj.SelectRow(QueryObj.RS.BookMark(), TreeObj.Parent.IMDB, w);
				}
				catch(Exception)
				{}
				if(Derived!=null)
				{
					// Jump to parent tree
					if(Derived.Parent!=null)
					{
						ATreeNode nn=n.Parent;
						while(!(nn.Key.Substring(0, 6).Equals(Derived.Parent.ItemIndex)))
						{
							nn=nn.Parent;
							if(nn==null) break;
						}
						if(nn!=null)
						{
							// Found node at higher level
							Derived.Parent.SetIMDB(nn, w);
						}
					}
				}
				else if(Parent!=null)
				{
					Parent.SetIMDB(n.Parent, w);
				}
			}
		}

		/// <summary>
		/// Caching queries per parent node key gives nodes under different parents separate
		/// recordsets and parameters.
		/// </summary>
		public void GetQuery(ATreeNode np, WebEntryPoint w)
		{
			string nij=".";
			if(np!=null) nij=np.Key;

			QueryObj=null;
			QueryObj=(ADynQuery)QueryList[nij];
			if(QueryObj==null)
			{
				QueryObj=new ADynQuery(TreeObj);
				QueryObj.SetQuery(iSQL, iCN, w);
				QueryObj.iGuid=iQueryGuid;
				QueryObj.IMDBTable=iIMDBTable;
				QueryList[nij]=QueryObj;
			}
		}
	}
}
