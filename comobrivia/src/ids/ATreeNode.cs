/*
 * Represents one displayed tree node and sends it to the browser, either as nested HTML list items
 * or as XML deltas. A node may be bound to an IDDocument. Its name, icon, tooltip, badge and
 * selection then come from the document, and its children are built from the document's visible
 * collections in DOExpand and checked for changes in DOUpdateNode. Changes are tracked by two
 * flags: RD marks the node for HTML redraw, and the nine-bit RD3PropChg records which XML
 * attributes must be resent, while RD3ResendNodes forces the child list to be rewritten. AddNode
 * and RemoveChildren keep the child list and the tree's node registry in step.
 */
using System;
using System.Collections;
using com.obrivia.doc;
namespace com.obrivia.ids
{
	[Serializable]
	public sealed class ATreeNode
	{
		public string Key;
		/// <summary>
		/// AlreadyExpanded means children have been built or cannot exist; Expanded is the current
		/// open or closed state.
		/// </summary>
		public bool AlreadyExpanded;
		public bool Expanded;
		public string Name;
		public string Tooltip="";
		public string Image;
		public bool CanBeChecked=true;
		public ATreeNode Parent;
		public ArrayList Nodes;
		/// <summary>
		/// Holds the recordset bookmark of the row this node came from, for query-built nodes.
		/// </summary>
		public int Tag;
		public ATree TreeObj;
		public string HashKey;
		internal bool iRD;
		public IDDocument Doc;
		/// <summary>
		/// Index of the parent document's collection that holds Doc; 0 means no collection is
		/// passed when fetching name, icon and tooltip.
		/// </summary>
		public int ColIdx;
		/// <summary>
		/// Document update count seen at the last refresh, compared in DOUpdateNode.
		/// </summary>
		internal int UpdateCount;
		/// <summary>
		/// Sum of the update counts of the visible child collections when the children were built.
		/// </summary>
		internal int ChildrenUpdCount;
		internal bool iSelected;
		private bool RD3Changed;
		/// <summary>
		/// One bit per XML attribute, indexed as in SetRD3Property: 0 aex, 1 exp, 2 cap, 3 tip, 4
		/// img, 5 cch, 6 sel, 7 bdg, 8 cln.
		/// </summary>
		private System.Collections.BitArray RD3PropChg=new BitArray(9);
		internal bool RD3ResendNodes;
		public string Badge="";
		public string ClassName;
		public bool Selected()
		{
			// A bound document owns the selection; iSelected is used only for unbound nodes.
			if(Doc!=null) 
				return Doc.Selected();
			return iSelected;
		}

		public void set_Selected(bool s)
		{
			// Acts only on a real change, then flags both the HTML redraw and XML property 6.
			if(Selected()!=s)
			{
				iSelected=s;
				if(Doc!=null)
					Doc.set_Selected(s);
		  
				set_RD(true);
				RD3Change(6);
			}
		}

		public void ResetRD()
		{
			set_RD(false);
		}

		public bool RD()
		{
			return iRD;
		}

		public void set_RD(bool b)
		{
			iRD=b;
		}

		internal void Render(WebEntryPoint w, WebForm pForm, int Level, bool flTraceOn)
		{
			string url,xurl; 
			string endStr="";

			// Reset RD info...
			set_RD(false);

			// Generate DTT if needed...
			DTTTrace(w, Level, flTraceOn);
	  
			// With the seattle theme, the connector images get a suffix: l for the last child of
			// its parent, f for a node without a parent.
			if(w.ParamsObj().Theme.Equals("seattle"))
			{
				if(Parent!=null) 
				{
					if(this==Parent.Nodes[Parent.Nodes.Count-1]) 
						endStr="l";
				}
				else 
					endStr="f";
			}
	  
			// FrIndex is zero-padded to two digits ahead of the key, so FrIndex 3 and key K give
			// 03K.
			url= w.UrlForEnc(Glb.ITEM_TREE_CLICK, (TreeObj.FrIndex<=9? "0":"")+TreeObj.FrIndex+Key);
			xurl= w.UrlForEnc(Glb.ITEM_TREE_EXP, (TreeObj.FrIndex<=9? "0":"")+TreeObj.FrIndex+Key);

			
			// Write node
			w.WriteStr("<li id=F"+pForm.FormIdx+"N"+TreeObj.FrIndex+"I"+Key+">");
      
			// && binds tighter than ||. A plus sign appears when the node was never expanded, or
			// when it is collapsed and has a child list. A minus sign appears when it is open with
			// children; otherwise a plain connector is drawn.
			if(!AlreadyExpanded || !Expanded && Nodes!=null)
			{
			  
				if(TreeObj.Enabled())
					w.WriteStr("<a "+w.DTTObj.GetDTTID(TreeObj.iGuid, Key)+"href=\""+xurl+"\">");
			
				// Write plus/plus sign
				w.WriteStr("<img src=\"images/tp"+endStr+".gif\""+(w.ParamsObj().HtmlConstraints==1? " alt=\"\"": "")+">");
		    
				if(TreeObj.Enabled())
					w.WriteStr("</a>");
			}
			else if(AlreadyExpanded && Expanded && Nodes!=null)
			{
		    
				if(TreeObj.Enabled())
					w.WriteStr("<a "+w.DTTObj.GetDTTID(TreeObj.iGuid, Key)+"href=\""+xurl+"\">");
				w.WriteStr("<img src=\"images/tm"+endStr+ ".gif\""+(w.ParamsObj().HtmlConstraints==1? " alt=\"\"": "")+">");
				if(TreeObj.Enabled())
					w.WriteStr("</a>");
			}
			else
			{
				w.WriteStr("<img src=\"images/tn"+endStr+".gif\""+(w.ParamsObj().HtmlConstraints==1? " alt=\"\"": "")+">");
			}

			// Checkbox (?)
			if(TreeObj.SelectMulti() && CanBeChecked)
			{
				w.WriteStr("<input "+w.DTTObj.GetDTTID(TreeObj.iGuid, Key+"chk")+"type=\"checkbox\" name=F"+pForm.FormIdx+"N"+TreeObj.FrIndex+"N"+Key+"S "+
					"style=\"border:0;background-color:transparent;height:10\"");
				if(Selected()) w.WriteStr(" checked"); 
				// Active trees submit on click when RDStatus is 0; otherwise the checkbox is only
				// marked with isactive.
				if(TreeObj.IsActive())
					if(w.RDStatus==0)
						w.WriteStr(" onclick=\"SubmitForm();this.form.submit();\"");
					else
						w.WriteStr(" isactive=\"\"");
				w.WriteStr(">");
			}
			
			// Text
			if(TreeObj.Enabled())
			{
				w.WriteStr("<a "+w.DTTObj.GetDTTID(TreeObj.iGuid, Key+"clk")+(Tooltip.Length>0? "title=\""+Glb.HTMLEncode(Tooltip)+"\" " : "") );
				if (TreeObj.DragAndDrop() && w.UseRD)
					w.WriteStr("isactive=\"\" ");
				w.WriteStr("href=\""+url+"\">");
			}
			if(Image.Length>0)
				// Image, if any
				w.WriteStr("<img src=\"images/"+Glb.HTMLEncode(Image)+"\""+(w.ParamsObj().HtmlConstraints==1? " alt=\"\"": "")+">&nbsp;");
			if(TreeObj.SelectedNode==this)
				w.WriteStr("<span class=SelNode>"+Glb.HTMLEncode(Name,false, true)+"</span>");
			else
				w.WriteStr(Glb.HTMLEncode(Name,false,true));
			if (TreeObj.Enabled())
				w.WriteStr("</a>");
			
			// Nodes
			if(Nodes != null && Expanded)
			{
				// Children are written only while the node is open.
				w.WriteStr("<ul class=ULChild>");
				IEnumerator en=Nodes.GetEnumerator();
				while(en.MoveNext())
				{
					ATreeNode n=(ATreeNode)en.Current;
					n.Render(w, pForm, Level+1, flTraceOn);
				}
				w.WriteStr("</ul>");
			}
			w.WriteStr("</li>");
		}

		/// <summary>
		/// Registers a child, flags a redraw and queues an rcache event so the next XML diff
		/// resends the child list.
		/// </summary>
		internal void AddNode(ATreeNode n)
		{
			if(Nodes==null) Nodes=new ArrayList();
			Nodes.Add(n);
			set_RD(true);
			TreeObj.MainFrm.RD3AddEvent("rcache", GetRD3Ident());
			RD3ResendNodes=true;
		}

		/// <summary>
		/// Unregisters every child from the tree and sets Nodes to null, so the node renders as
		/// having no children until refilled.
		/// </summary>
		internal void RemoveChildren()
		{
			if(Nodes==null) return;
			set_RD(true);
			IEnumerator iter=Nodes.GetEnumerator();
			while(iter.MoveNext())
			{
				ATreeNode n=(ATreeNode)(iter.Current);
				TreeObj.RemoveNode(n);
			}
			Nodes.Clear();
			Nodes=null;
			TreeObj.MainFrm.RD3AddEvent("rcache", GetRD3Ident());
			RD3ResendNodes=true;
		}

		internal void ToggleExpansion(WebEntryPoint w)
		{
			ToggleExpansion(w, false);
		}

		/// <summary>
		/// when user operation is true, may fire activate nodes when these tree nodes are marked as such
		/// </summary>
		internal void ToggleExpansion(WebEntryPoint w, bool UserOperation)
		{
			set_RD(true);
			// The first call builds children through the tree; later calls only flip Expanded. The
			// icon is refreshed afterwards because it depends on the expanded state.
			if(!AlreadyExpanded)
			{
				// Expand
				TreeObj.Expand(w, this);
				RD3Change(0);
			}
			else
			{
				// Close/Open
				Expanded=!Expanded;
				
				if(UserOperation)
				{
					if(TreeObj.ActivateOnExpand) TreeObj.FireNodeClick(this, w);
				}
			}
			DOUpdateIcon();
			RD3Change(1);
		}

		internal void DTTTrace(WebEntryPoint w, int Level, bool flTraceOn)
		{
			if(flTraceOn)
			{
				// DTT
				string s="";
				// L is the depth, and S=1 marks the tree's selected node.
				s="L="+Level+(TreeObj.SelectedNode==this? " S=1":"");
				w.DTTObj.AddTraceToken("", 10, "Tree.Node", Name+(
				  Selected()? " (Selected)" : ""), s);
			}
		}

		public void SetDocument(IDDocument d)
		{
			Doc=d;
			d.set_UIBound(true);
			// Resetting the stored count makes DOUpdateNode reload name, icon and tooltip from the
			// new document, unless its count happens to be -1.
			UpdateCount=-1;
			DOUpdateNode(null);
		}

		/// <summary>
		/// Refreshes a document node. It reloads the display properties when the document's update
		/// count changed, and for an expanded node it decides whether the children need rebuilding.
		/// It adds itself to NodesToRefresh unless an ancestor is already listed, and returns true
		/// only for a bound, expanded node.
		/// </summary>
		public bool DOUpdateNode(ArrayList NodesToRefresh)
		{
			ATreeNode n = null;
			IDCollection c = null;

			if(Doc!=null)
			{
				if(UpdateCount!=Doc.UpdateCount())
				{
					if(ColIdx>0)
					{
						c=Parent.Doc.GetCollByIndex(ColIdx);
					}
					// Only the low 16 bits of the form index are passed.
					Name=Doc.GetName(0, c, TreeObj.Parent.FormIdx&0xffff, TreeObj.FrIndex);
					Image=Doc.GetIcon(0, c, TreeObj.Parent.FormIdx&0xffff, TreeObj.FrIndex);
					Tooltip=Doc.GetTooltip(0, c, TreeObj.Parent.FormIdx&0xffff, TreeObj.FrIndex);
					Badge=Doc.GetNamedPropertyValue("BADGE").stringValue();
					set_RD(true);

					RD3Change(2);
					RD3Change(4);
					RD3Change(3);
					RD3Change(6);
					RD3Change(7);
					RD3Change(8);
					
					UpdateCount=Doc.UpdateCount();
				}

				if(AlreadyExpanded)
				{
					DOMDObj md=Doc.GetMD();
					// tm is compared with ChildrenUpdCount, which DOExpand computed the same way,
					// so a change in any visible collection shows as a mismatch.
					int tm=0;
					for(int i=1; i<=md.GetNumColl(); i++)
					{
						IDCollection col=Doc.GetCollByIndex(i);
						if(col.Visible())
						{
							col.set_UIBound(true);
							tm+=col.UpdateCount();
						}
					}

					// Check for deleted items...
					if(Nodes!=null)
					{
						IEnumerator iter=Nodes.GetEnumerator();
						while(iter.MoveNext())
						{
							n = (ATreeNode)(iter.Current);
							if (n.Doc!=null && n.Doc.Deleted()) 
							{
								tm=-1; // Force Update
								break;
							}
						}
					}
					else
					{
						// Handle when nothing is visible and something
						// becomes visible...
						for(int i=1; i<=md.GetNumColl(); i++)
						{
							IDCollection col=Doc.GetCollByIndex(i);
							if(col.Visible())
							{
								// Counts are read under UI mode. A non-empty collection clears
								// AlreadyExpanded so the node can be expanded again and its
								// children built.
								col.set_UIMode(true);
								int count=col.Count();
								col.set_UIMode(false);
								if(count>0)
								{
									set_RD(true);
									AlreadyExpanded=false;
									RD3Change(0);
									break;
								}
							}
						}
					}

					if(tm!= ChildrenUpdCount && NodesToRefresh!=null)
					{
						bool fl=false;
						IEnumerator iter=NodesToRefresh.GetEnumerator();
						while(iter.MoveNext())
						{
							n=(ATreeNode)(iter.Current);
							// Skips this node when one of its ancestors is already queued.
							if(IsParent(n))
							{
								fl=true;
								break;
							}
						}
						if(!fl) NodesToRefresh.Add(this);
					}
					return true;
				}
			}
			return false;
		}

		public void DOClick()
		{
			if(Doc!=null)
				Doc.OnClick();
		}

		public void DOExpand()
		{
			if(Doc!=null && !AlreadyExpanded)
			{
				// Set before loading, so the guard above stops any later call.
				AlreadyExpanded=true;
				Expanded=true;
				Doc.OnExpand();
				
				DOMDObj md=Doc.GetMD();
				ChildrenUpdCount=0;
				for(int i=1; i<=md.GetNumColl(); i++)
				{
					IDCollection col=Doc.GetCollByIndex(i);
					if(col.Visible())
					{
						// Collections of a parent that is not newly inserted are reloaded first; a
						// failure is logged to DTT and the current contents are used.
						if(col.Parent()!=null && !col.Parent().Inserted())
						{
							// Forces db read
							try
							{
								col.Parent().LoadCollectionDirect(col, 0, true);
							}
							catch (Exception e)
							{
								TreeObj.MainFrm.DTTObj.AddException(TreeObj.iGuid, "ATreeNode.DOExpand", "Tree " + TreeObj.Code + ": Can't DO expand node", e);
							}
						}

						col.set_UIBound(true);
						col.set_UIMode(true);
						col.MoveFirst();
						ChildrenUpdCount+= col.UpdateCount();
						while(!col.IsEof())
						{
							IDDocument doc=col.GetAt();
							// Each document becomes a child node that remembers collection index
							// i. The node is a leaf when the document says it cannot have
							// children.
							ATreeNode n=TreeObj.DOCreateRootNode(doc, this, i);
							if(n!=null)
								n.AlreadyExpanded=!doc.MayHaveChildren();
							col.MoveNext();
						}
						col.set_UIMode(false);
					}
				}
				DOUpdateIcon();
				RD3Change(0);
				RD3Change(1);
			}
		}

		/// <summary>
		/// Walks up from the parent, so passing this node itself gives false.
		/// </summary>
		internal bool IsParent(ATreeNode n)
		{
			ATreeNode p=this;
			while(p!=null)
			{
				p=p.Parent;
				if(p==n) return true;
			}
			return false;
		}

		internal void DOUpdateIcon()
		{
			if(Doc!=null)
			{
				IDCollection c=null;
				if(ColIdx>0)
				{
					c=Parent.Doc.GetCollByIndex(ColIdx);
				}
				string oldImage=Image;
				// Icon variant 1 is requested while expanded and 0 while collapsed. Bit 4 and the
				// redraw flag are set only when the icon text differs.
				Image=Doc.GetIcon(Expanded? 1: 0, 
				  c, TreeObj.Parent.FormIdx&0xffff, TreeObj.FrIndex);
				if(!(new IDVariant(oldImage).equals(new IDVariant(Image), true)))
				{
					RD3Change(4);
					set_RD(true);
				}
			}
		}

		internal string GetRD3Name()
		{
			return "trn";
		}

		public string GetRD3Ident()
		{
			// For example, key K, FrIndex 3 and form index 2 give trn:K:3:2.
			return GetRD3Name()+":"+Key+":"+TreeObj.FrIndex+":"+TreeObj.Parent.FormIdx;
		}

		internal void RD3Change(int idx)
		{
			RD3Change(idx, true);
		}

		internal void RD3Change(int idx, bool value)
		{
			RD3PropChg[idx]=value;
			RD3Changed=true;
		}

		public bool isRD3Changed(int idx)
		{
			return RD3PropChg[idx];
		}

		/// <summary>
		/// Writes this node's changes under pnode and recurses. In full mode every node gets a trn
		/// element with all non-default attributes; otherwise only changed nodes get a chg element.
		/// When the child list was resent, or bit 0 is set while expanded, the whole subtree is
		/// written inside it as full. Unchanged nodes pass pnode down, so changed descendants
		/// attach there. Returns whether this node or any descendant had changes.
		/// </summary>
		public bool RD3RenderDifference(XMLNode pnode, bool fulltree, int Level, bool flTraceOn)
		{
			DTTTrace(TreeObj.MainFrm, Level, flTraceOn);
			bool forcetreerefresh=(RD3PropChg[0] && AlreadyExpanded) || RD3ResendNodes;

			XMLNode tn=null;
			if(fulltree)
			{
				tn=pnode.AddNewElement(GetRD3Name());
			}
			if(tn==null)
			{
				if(RD3Changed || forcetreerefresh)
				{
					tn=pnode.AddNewElement("chg");
				}
			}
			if(tn!=null)
			{
				tn.SetAttribute("id", GetRD3Ident());
			}

			bool childChanged=RD3Changed;
			if(fulltree || RD3Changed)
			{
				for(int i=0; i<RD3PropChg.Length; i++)
				{
					if(RD3PropChg[i] || fulltree)
					{
						SetRD3Property(i, tn, fulltree);
					}
				}
				RD3Changed=false;
				// Flags are cleared after sending, so the next diff carries only new changes.
				RD3PropChg.SetAll(false);
			}

			if(Nodes!=null)
			{
				XMLNode pm= fulltree || forcetreerefresh? tn:pnode;
				foreach(ATreeNode n in Nodes)
				{
					childChanged|=n.RD3RenderDifference(pm, fulltree? true:forcetreerefresh, 
						Level+1, flTraceOn);
				}
			}
			RD3ResendNodes=false;
			return childChanged;
		}

		/// <summary>
		/// nodef is true in full mode, where attributes holding default values (not expanded, empty
		/// text, checkable, unselected, no class name) are skipped. A diff always writes the
		/// flagged value.
		/// </summary>
		public void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch(idx)
			{
				case 0:
					if(!AlreadyExpanded)
					{
						if(nodef) return;
					}
					t.SetAttribute("aex", AlreadyExpanded? "1":"0");
					break;
				case 1:
					if(!Expanded)
					{
						if(nodef) return;
					}
					t.SetAttribute("exp", Expanded? "1":"0");
					break;
				case 2:
					if(Name=="")
					{
						if(nodef) return;
					}
					t.SetAttribute("cap", Name);
					break;
				case 3:
					if(Tooltip=="")
					{
						if(nodef) return;
					}
					t.SetAttribute("tip", Tooltip);
					break;
				case 4:
					if(Image=="")
					{
						if(nodef) return;
					}
					t.SetAttribute("img", Image);
					break;
				case 5:
					if(CanBeChecked)
					{
						if(nodef) return;
					}
					t.SetAttribute("cch", CanBeChecked? "1":"0");
					break;
				case 6:
					if(!Selected())
					{
						if(nodef) return;
					}
					t.SetAttribute("sel", Selected()? "1":"0");
					break;
				case 7:
					if(Badge.Equals(""))
					{
						if(nodef) return;
					}
					t.SetAttribute("bdg", Badge);
					break;
				case 8:
					if(ClassName==null || ClassName.Length==0)
					{
						if(nodef) return;
					}
					t.SetAttribute("cln", ClassName==null? "": ClassName);
					break;
			}
		}

	}
}
