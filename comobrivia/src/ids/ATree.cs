/*
 * Maintains a tree control that a form renders either as HTML or as incremental XML differences,
 * and it can be fed in two ways. In item mode, numbered ATreeItem objects load nodes, and each
 * node is identified by its HashKey. In document mode (IsDO), one ATreeNode is built per
 * IDDocument from a single document or an IDCollection. Every node, at any depth, sits in the flat
 * Nodes list, and Parent links give the hierarchy. Operations that change expansion or selection
 * fire the parent form's On* events first and apply the change only if the event leaves Cancel
 * false. They then flag the affected nodes for redraw and set bits in RD3PropChg, which
 * RD3RenderDifferences later turns into XML attributes.
 */
using System;
using System.Web;
using System.Collections;
using com.obrivia.doc;

namespace com.obrivia.ids
{
	[Serializable]
	public sealed class ATree : WebFrame
	{
		/// <summary>
		/// Holds every node of the tree, roots and descendants alike. AddNode also links a node
		/// into its parent's own list, so code that wants only roots filters on Parent == null.
		/// </summary>
		public ArrayList Nodes = new ArrayList();
		/// <summary>
		/// The single active node. FireNodeClick sets it after the activate event passes, and
		/// ActiveDocument reads its Doc in document mode.
		/// </summary>
		public ATreeNode SelectedNode = null;
		
		/// <summary>
		/// Indexed from 1: SetItemCount(n) allocates n + 1 slots and leaves slot 0 null. Item-mode
		/// node keys carry the index into this array in characters 1 to 5.
		/// </summary>
		internal ATreeItem[] ItemList;
		/// <summary>
		/// HashKeys of the nodes ticked for multi-selection in item mode. GetSelectedCount and
		/// GetSelectedNode read it only when SelectMulti is on and IsDO is false.
		/// </summary>
		internal ArrayList SelectedNodes = new ArrayList(); // Hash dei nodi selezionati

		/// <summary>
		/// Backing values for the properties exposed by the getter/setter method pairs below. Each
		/// setter acts only on a real change.
		/// </summary>
		internal bool iCollapsed, iEnabled;
		internal bool iSelectMulti, iDragAndDrop, iIsActive;
		/// <summary>
		/// Source of document-mode node keys. DOCreateRootNode pre-increments it, so keys run "1",
		/// "2", … and are not reused, because set_Document and set_Collection do not reset it.
		/// </summary>
		internal int NCounter; // counter per generare key dei nodi dell'albero
		/// <summary>
		/// Index of the context menu, where -1 means none. Render emits the oncontextmenu handler
		/// and SetRD3Property emits "cms" only when it differs from -1.
		/// </summary>
		public int CtxMenuIdx = -1; // index del context menu

		/// <summary>
		/// When true, a successful Expand also activates the expanded node through FireNodeClick.
		/// </summary>
		public bool ActivateOnExpand = true;
		/// <summary>
		/// Switches every dual-mode method to document handling. set_Document and set_Collection
		/// set it to true.
		/// </summary>
		public bool IsDO;		

		/// <summary>
		/// Last IDColl.UpdateCount() seen. UpdateTree compares it with the collection's current
		/// value to decide whether the root nodes must be rebuilt.
		/// </summary>
		internal int UpdCount;      					// Per mantenere aggiornato l'albero dei documenti
		internal IDDocument IDDoc;						// Albero del documento IDDocument
		internal IDCollection IDColl;					// Albero della collezione IDCollection

		/// <summary>
		/// Set by RD3Change and cleared by RD3RenderDifferences once the flagged properties in
		/// RD3PropChg have been written out.
		/// </summary>
		private bool RD3Changed;
		/// <summary>
		/// Requests that RD3RenderDifferences resend all root nodes in full inside the tree
		/// element. It is set whenever root nodes are added, removed or rebuilt, and cleared after
		/// each render.
		/// </summary>
		internal bool RD3ResendNodes;
		/// <summary>
		/// Set by RD3SelectNode after a client-side selection change, so that RD3EndRequest fires
		/// one closing selection event per request.
		/// </summary>
		internal bool NotifyFinalSelection;

		/// <summary>
		/// iEnabled starts false, so set_Enabled(true) is a real change: it raises RD3 property 5
		/// and the redraw flag from the start.
		/// </summary>
		public ATree(WebForm p) : base(p)
		{		
			Parent = p;
			Visible = true;
			set_Enabled(true);
			iIsActive = false;
			CtxMenuIdx = -1;
		}

		/// <summary>
		/// Replaces any existing items with n fresh ATreeItem objects at indices 1..n. For example,
		/// n = 3 gives an array of length 4 with slot 0 null.
		/// </summary>
		public void SetItemCount(int n)
		{
			ItemList = new ATreeItem[n + 1];
			for (int i = 1; i < ItemList.Length; i++)
			{
				ItemList[i] = new ATreeItem();
			}
		}

		/// <summary>
		/// Stores the item and points it back at this tree. n must lie within the range set by
		/// SetItemCount, or the array index throws.
		/// </summary>
		public void SetItem(int n, ATreeItem i)
		{
			ItemList[n] = i;
			i.TreeObj = this;
		}

		public ATreeItem GetItem(int n)
		{
			return ItemList[n];
		}

		public bool Enabled()
		{
			return iEnabled;
		}

		/// <summary>
		/// Toggling marks RD3 property 5, which SetRD3Property writes as the "ena" attribute, and
		/// requests a redraw.
		/// </summary>
		public void set_Enabled(bool v)
		{
			if (iEnabled != v)
			{
				iEnabled = v;
				RD3Change(5);
				set_RD(true);
			}
		}

		public bool SelectMulti()
		{
			return iSelectMulti;
		}

		/// <summary>
		/// Property 1 becomes the "mul" attribute. The SelectedNodes list is kept as it is when
		/// multi-selection is switched off.
		/// </summary>
		public void set_SelectMulti(bool sel)
		{
			if (iSelectMulti != sel)
			{			
				iSelectMulti = sel;
				set_RD(true);
				RD3Change(1);
			}
		}

		public bool Collapsed()
		{			
			return iCollapsed;
		}

		/// <summary>
		/// The base setter may refuse the change, so the local flag and the RD3 bit are updated
		/// only after re-reading base.Collapsed and finding the requested value there.
		/// </summary>
		public override void set_Collapsed(bool b)
		{
			if (iCollapsed != b)
			{
				base.set_Collapsed(b);
				if (base.Collapsed == b)
				{
					iCollapsed = b;
					RD3Change(2);
					set_RD(true);
				}
			}
		}

		public bool DragAndDrop()
		{
			return iDragAndDrop;
		}

		/// <summary>
		/// Property 2 becomes the "ded" attribute. Render logs a warning when drag and drop is on
		/// but w.UseRD is false.
		/// </summary>
		public void set_DragAndDrop(bool dd)
		{
			if (iDragAndDrop != dd)
			{
				iDragAndDrop = dd;
				RD3Change(2);
				set_RD(true);
			}
		}

		/// <summary>
		/// Reloads the whole tree and restores the expansion state as it was. An empty IDVariant
		/// root key means no subtree restriction.
		/// </summary>
		public void Refresh(WebEntryPoint w)
		{
			Refresh(w, new IDVariant(), true);
		}
		public void Refresh(WebEntryPoint w, IDVariant RootHashKey)
		{
			Refresh(w, RootHashKey, true);
		}

		/// <summary>
		/// Rebuilds the tree, or only the children of the node whose HashKey is RootHashKey, while
		/// keeping expansion and selection by HashKey. It records the selected hash and the
		/// expanded hashes level by level, reloads the nodes through their ATreeItems, re-expands
		/// the matching hashes, and then reselects the old node with FireNodeClick. If the root
		/// hash is not found, it logs a message and falls back to a full reload.
		/// </summary>
		public void Refresh(WebEntryPoint w, IDVariant RootHashKey, bool ExpandAsBefore)
		{
			string beforeSel = "";
			ATreeNode rootNode = null;
			if (SelectedNode != null)
			{
				beforeSel = SelectedNode.HashKey;
			}
			if (!RootHashKey.stringValue().Equals(""))
			{
				// Passing ExecAllQuery = false only searches nodes already loaded. ExpOnlySel =
				// false keeps other expanded nodes open during the lookup.
				rootNode = GetNodeByHash(w, RootHashKey.stringValue(), false, false);
				if (rootNode == null)
				{
					w.DTTObj.AddMsg(2, iGuid, 184, "ATree.Refresh", "Tree " + Code + ": can't find root node with Hash = " + RootHashKey + ". Refresh all tree");
				}
			}
			else
			{
				rootNode = null;
			}
			ArrayList ExpandedNodesStart = null;
			if (ExpandAsBefore)
			{
				ExpandedNodesStart = new ArrayList();
				if (rootNode == null)
				{
					GetExpandedState(w, null, ExpandedNodesStart, 0);
				}
				else
				{
					// The snapshot starts at the root's parent, so level 0 holds the root node
					// itself and the root's expanded state is captured along with its subtree.
					GetExpandedState(w, rootNode.Parent, ExpandedNodesStart, 0);
				}
				// Mobile clients get a resetTree event so that the client drops its tree before
				// the re-expanded state arrives.
				if (w.IsMobile())
				{
					w.RD3AddEvent("resetTree", this.GetRD3Ident());
				}
			}
			if (rootNode == null)
			{			
				// Full reload: only items with no parent item are updated directly, with a null
				// parent node. The flag true is passed on to UpdateItem.
				for (int i = 1; i < ItemList.Length; i++)
				{
					if (ItemList[i].Parent == null)
					{
						ItemList[i].UpdateItem(w, null, true);
					}
				}
				// Requests a client cache reset, and the next RD3 render resends all root nodes.
				MainFrm.RD3AddEvent("rcache", this.GetRD3Ident());
				RD3ResendNodes = true;
			}
			else
			{
				// Partial reload: collects each distinct item that produced one of the root's
				// current children. Only those items are re-run under rootNode after the children
				// are removed.
				ArrayList UpdatedItems = new ArrayList();
				if (rootNode.Nodes != null)
				{
					foreach (ATreeNode delNode in rootNode.Nodes)
					{
						// Characters 1 to 5 of an item-mode key give the ItemList index. For
						// example, a key whose second to sixth characters are "00004" maps to
						// ItemList[4].
						int ItemIdx = int.Parse(delNode.Key.Substring(1, 5));
						ATreeItem delItem = (ATreeItem)ItemList[ItemIdx];
						if (!UpdatedItems.Contains(delItem))
						{
							UpdatedItems.Add(delItem);
						}
					}	
				}							
				rootNode.RemoveChildren();							
				foreach (ATreeItem UpdItem in UpdatedItems)
				{
					UpdItem.UpdateItem(w, rootNode, true);		
				}
			}
			if (ExpandAsBefore)
			{
				if (rootNode == null)
				{
					ExpandNodes(w, null, ExpandedNodesStart, 0);					
				}
				else
				{
					ExpandNodes(w, rootNode.Parent, ExpandedNodesStart, 0);					
				}
			}
			// Cleared so that FireNodeClick sees a change and flags both the previous and the new
			// selection for redraw. The old node object no longer exists after a full reload.
			SelectedNode = null;
			if (!beforeSel.Equals(""))
			{
				rootNode = GetNodeByHash(w, beforeSel, false, false);
				if (rootNode != null)
				{
					FireNodeClick(rootNode, w);
				}
				else
				{
					w.DTTObj.AddMsg(2, iGuid, 185, "ATree.Refresh", "Tree " + Code + ": can't find old selected node with Hash = " + beforeSel);
				}
			}			
			set_RD(true);			
		}

		
		/// <summary>
		/// Fills ExpandedNodes so that entry [Level] is the list of HashKeys of expanded nodes at
		/// that depth below RootNode. It recurses into each expanded child. For example, an empty
		/// list at Level 0 gets one null slot, which is then replaced by a new list holding the
		/// roots' hashes. A repeated HashKey at the same level is logged and its subtree is not
		/// descended again.
		/// </summary>
		private void GetExpandedState(WebEntryPoint w, ATreeNode RootNode, ArrayList ExpandedNodes, int Level)
		{			
			ATreeNode nd;
			foreach (ATreeNode nd_ in Nodes)
			{
				nd = nd_;
				if (nd.Parent == RootNode && nd.Expanded)
				{
					ArrayList archLevel = null;
					if (ExpandedNodes.Count <= Level)
					{
						archLevel = new ArrayList();
						for (int i = ExpandedNodes.Count; i <= Level; i++)
						{
							ExpandedNodes.Add(null);
						}
						ExpandedNodes[Level] = archLevel;
					}
					else
					{
						archLevel = (ArrayList)ExpandedNodes[Level];
					}
					if (!archLevel.Contains(nd.HashKey))
					{
						archLevel.Add(nd.HashKey);
						GetExpandedState(w, nd, ExpandedNodes, Level + 1);
					}
					else
					{
						w.DTTObj.AddMsg(2, iGuid, 186, "ATree.GetExpandedState", "Tree " + Code + ": the Hash function has the same value for different nodes (HashKey = " + nd.HashKey + ")"); 
					}
				}
			}
		}

		/*
		 * Se inserisco un nuovo elemento in una icon lista o in tabella capita 
		 * che nella lista dei figli del nodo il nuovo elemento viene inserito 
		 * dopo l'elemento da espandere in questo modo la lista degli elementi
		 * figli viene alterata proprio mentre si scorre. 
		 * Per la tabella ho la lista e quindi ritorno precedente nella lista
		 * Mentre nella IconList viene gestito da WebTreeItem con un parametro 
		 * che indica di avere la posizione della sorgente.
		 * 
		 * Forse quest'ultima gestione » pi— corretta nel senso che se ho bisogno di 
		 * espandere l'elemento non lo espando due volte, e poi nel caso della IconList
		 * il nuovo nodo lÜ inserito nella posizione corretta gia' a priori con l'indice
		 * del padre.
		 * Questo creava confusione anche nel fogliame continuando ad non riconoscere il
		 * nuovo nodo come nuovo.
		 * */
		private void ExpandNodes(WebEntryPoint w, ATreeNode RootNode, ArrayList ExpandedNodes, int Level)
		{
			ATreeNode nd;
			int ItemIdx;
			// Indexed loop instead of foreach: Expand inserts nodes into Nodes while the loop
			// runs, which would invalidate an enumerator.
			for (int i = 0; i < Nodes.Count; i++)
			{
				nd = (ATreeNode)Nodes[i];
				if (nd.Parent == RootNode)
				{
					ArrayList archLevel = null;
					if (Level < ExpandedNodes.Count)
					{
						archLevel = (ArrayList)ExpandedNodes[Level];
					}
					// Only nodes whose HashKey was recorded at this depth are reopened. A level
					// missing from the snapshot yields a null archLevel and nothing is expanded.
					if (archLevel != null && archLevel.IndexOf(nd.HashKey) != -1)
					{
						int before = Nodes.Count;
						// Expands through the owning item directly, without the OnTreeExpandNode
						// event or activation, and then flags the node's RD3 properties 0 and 1.
						if (!nd.Expanded)
						{
							ItemIdx = int.Parse(nd.Key.Substring(1, 5));
							ItemList[ItemIdx].Expand(w, nd);
							nd.set_RD(true);
							nd.AlreadyExpanded = true;
							nd.Expanded = true;
							nd.RD3Change(0);
							nd.RD3Change(1);
						}
						ExpandNodes(w, nd, ExpandedNodes, Level + 1);
						// When the expansion added nodes, stepping i back one re-examines the
						// current position. The node found there is already expanded, so it is
						// only recursed into again.
						if (before != Nodes.Count)
						{
							i--; //l'ho gestito in questo modo per essere veloce nel caso di un inserimento di un solo figlio
						}
					}
				}
			}
		}

		/// <summary>
		/// In item mode, it re-runs every top-level item with false as the last argument and stops
		/// there. In document mode, it resynchronises the root nodes with IDColl when the
		/// collection changed, updates every node, refreshes the documents that the node updates
		/// report, and finally restores the previously active document.
		/// </summary>
		public void UpdateTree(WebEntryPoint w)
		{
			if (!IsDO)
			{
				for (int i = 1; i < ItemList.Length; i++)
				{
					if (ItemList[i].Parent == null)
					{
						ItemList[i].UpdateItem(w, null, false);
					}
				}
				return;
			}

			ArrayList AllDocs = new ArrayList();
			IDDocument Doc;
			bool flrefDOC = false;
			ATreeNode n;

			IDDocument BefAct = ActiveDocument();
			if (IDColl != null)
			{
				// UI mode is switched on only for the scan below and switched off again before any
				// rebuild.
				IDColl.set_UIMode(true); // Forzo la collection in aggiorn. automatico
				// A changed update counter forces a rebuild. Without one, the rebuild is still
				// triggered if any document in the collection is deleted or hidden.
				if (IDColl.UpdateCount() != UpdCount)
				{
					flrefDOC = true;			
					UpdCount = IDColl.UpdateCount();
				}
				if (!flrefDOC)
				{
					IDColl.MoveFirst();
					while (!IDColl.IsEof())
					{
						Doc = IDColl.GetAt();
						if (Doc.Deleted() || Doc.Hidden())
						{
							flrefDOC = true;
							break;
						}
						IDColl.MoveNext();
					}
				}
				IDColl.set_UIMode(false);
			}
			if(flrefDOC)
			{
				DOCreateRootNodes(IDColl);
			}
				
			// DOUpdateNode may append nodes to AllDocs. Each node collected there is then
			// refreshed together with its children.
			foreach (ATreeNode n_ in Nodes)
			{
				n = n_;
				n.DOUpdateNode(AllDocs);
			}

			foreach (ATreeNode n_ in AllDocs)
			{
				n = n_;
				DORefresh(n.Doc, true);				
			}

			bool flHadAct = BefAct != null;
			// Re-activates the old active document. If activation does not make it the active one,
			// for example because it no longer has a node, it retries with its parent document
			// until activation succeeds or no ancestor is left.
			while(!System.Object.ReferenceEquals(BefAct, ActiveDocument()) && BefAct != null)
			{
				DOActivate(BefAct);
				if (!System.Object.ReferenceEquals(BefAct, ActiveDocument()))
				{
					BefAct = BefAct.Parent();
				}
			}
			// The first node in Nodes is activated as a fallback only when something was active
			// before the update.
			if (ActiveDocument() == null)
			{
				if (flHadAct && Nodes.Count > 0)
				{
					DOActivate(((ATreeNode)Nodes[0]).Doc);
				}
			}
		}

		/// <summary>
		/// Raises the expand event for a node and, unless Cancel is set, loads and opens the node.
		/// Document mode delegates to the node's DOExpand. Item mode calls the owning item's Expand
		/// and flags the node as loaded and expanded. It then activates the node if
		/// ActivateOnExpand is true.
		/// </summary>
		public void Expand(WebEntryPoint w, ATreeNode n)
		{
			IDVariant Cancel = new IDVariant();
			if (this.IsDO)
			{
				this.Parent.OnTreeExpandDoc(this, n.Doc, Cancel);
			}
			else
			{
				this.Parent.OnTreeExpandNode(this, new IDVariant(n.HashKey), Cancel);			
			}
			if (Cancel.isFalse())
			{
				if (this.IsDO)
				{
					n.DOExpand();
				}
				else
				{
					int itemidx = int.Parse(n.Key.Substring(1, 5));
					ItemList[itemidx].Expand(w, n);					
					n.set_RD(true);
					n.AlreadyExpanded = true;
					n.Expanded = true;
					n.RD3Change(0);
					n.RD3Change(1);
				}
				if (ActivateOnExpand)
				{
					FireNodeClick(n, w);
				}
			}			
		}

		/// <summary>
		/// Document mode accepts every click. Item mode calls SetIMDB on the node's item and
		/// returns whether bit 1 of that item's RoleFlags is set.
		/// </summary>
		public bool NodeClick(WebEntryPoint w, ATreeNode n)
		{
			if (this.IsDO)
			{
				return true;
			}
			else
			{
				int itemidx = int.Parse(n.Key.Substring(1, 5));
				ItemList[itemidx].SetIMDB(n, w);
				return (ItemList[itemidx].RoleFlags & 1) != 0;
			}			
		}

		/// <summary>
		/// Raises the activate event and, unless it is cancelled, moves SelectedNode to n and flags
		/// both nodes for redraw. It then runs the mode-specific click handler. RD3 property 0
		/// ("sel") is flagged even when the event is cancelled, so the client gets the current
		/// selection back.
		/// </summary>
		public void FireNodeClick(ATreeNode n, WebEntryPoint w)
		{
			IDVariant Cancel = new IDVariant();
			if (this.IsDO)
			{
				Parent.OnTreeActivateDoc(this, n.Doc, Cancel);
			}
			else
			{
				Parent.OnTreeActivateNode(this, new IDVariant(n.HashKey), Cancel);
			}
			if (Cancel.isFalse())
			{
				if (!System.Object.ReferenceEquals(SelectedNode, n))
				{
					if (SelectedNode != null)
					{
						SelectedNode.set_RD(true);
					}
					SelectedNode = n;
					if (SelectedNode != null)
					{
						SelectedNode.set_RD(true);
					}
				}
				if (this.IsDO)
				{
					n.DOClick();
				}
				else
				{
					this.Parent.NodeClick(this, n);
				}
			}			
			RD3Change(0);
		}

		public void FireOnDrop(string SourceHash, int SourceTreeIndex, string DestinationHash, bool ShiftKey, bool AltKey, bool ControlKey)
		{
			this.Parent.OnTreeDropNode(this, new IDVariant(SourceHash), new IDVariant(SourceTreeIndex), new IDVariant(DestinationHash), 
				new IDVariant(ShiftKey), new IDVariant(AltKey), new IDVariant(ControlKey));
		}

		/// <summary>
		/// Three successive chances to cancel the drop: the form's OnTreeDropDoc, then the
		/// destination document's OnDrop, and only then MDOInit.StandardDrop. When StandardDrop
		/// returns a new document, the tree is resynchronised and that document is activated.
		/// Exceptions from the drop are shown through SetMessage, not propagated.
		/// </summary>
		public void FireOnDropDoc(IDDocument SrcDoc, IDDocument DstDoc, bool ShiftKey, bool AltKey, bool ControlKey, IDVariant Cancel)
		{
			this.Parent.OnTreeDropDoc(this, SrcDoc, DstDoc, new IDVariant(ShiftKey), new IDVariant(AltKey), new IDVariant(ControlKey), Cancel);			
			if (Cancel.isFalse())
			{
				try
				{
					DstDoc.OnDrop(SrcDoc, new IDVariant(ShiftKey), new IDVariant(AltKey), new IDVariant(ControlKey), Cancel);
					if (Cancel.isFalse())
					{
						IDDocument NewDoc = MDOInit.StandardDrop(SrcDoc, DstDoc, ShiftKey, AltKey, ControlKey);
						if (NewDoc != null)
						{
							UpdateTree(null);
							this.DOActivate(NewDoc);
						}
					}
				}
				catch(System.Exception e)
				{	
					Parent.SetMessage(this, 3, e.Message, "", "TREE", 0, false);
				}
			}
		}

		public void FireOnChangeExpandNode(String HashKey, bool Expanded, IDVariant Cancel)
		{
			Parent.OnTreeChangeExpandNode(this, new IDVariant(HashKey), new IDVariant(Expanded), Cancel);			
		}

		public void FireOnChangeExpandDoc(IDDocument Doc, bool Expanded, IDVariant Cancel)
		{
			Parent.OnTreeChangeExpandDoc(this, Doc, new IDVariant(Expanded), Cancel);
		}

		/// <summary>
		/// Writes the full HTML of the tree: a TREE container div whose size depends on docking,
		/// frame count, HTML constraints and theme, then a root ul into which each root node
		/// renders itself.
		/// </summary>
		public override void Render(WebEntryPoint w, WebForm pForm)
		{
			int ln = 0; // offset in output string di w.ResBuf (per RD3)
			bool flDttChanged = DTTTrace(w);
			
			String ctxm = "";
			if (CtxMenuIdx != -1)
			{
				// The context-menu handler receives the menu index and whether pForm is the
				// currently docked form.
				ctxm = " oncontextmenu=\"javascript:RightClk("+ CtxMenuIdx + "," + (w.DockedForm() == pForm ? "true" : "false")+", event)\"";
			}
			
			// An undocked form holding exactly two frames gets the fixed Width. Its height depends
			// on the constraints setting, the theme and the screen height.
			if ((pForm.DockType == 0 || pForm.DockType == Glb.FORMDOCK_NONE) && pForm.Frames.Length == 2)
			{
				if (w.ParamsObj().HtmlConstraints == 0)
				{
					if (MainFrm.ParamsObj().Theme.Equals("seattle"))
					{
					w.WriteStr("<div id=\"TREE\" class=TreeCnt style=\"width:" + Width + "px;" + 
						GetShowScrollbarStyle() + "\"" + ctxm + ">");
					}
					else
					{
						w.WriteStr("<div id=\"TREE\" class=TreeCnt style=\"width:" + Width + "px;height:100%"
							+ GetShowScrollbarStyle() + "\"" + ctxm + ">");
					}
				}
				else
				{
					if (w.ScreenH() > 0) 
					{
						// With a known screen height, 96 pixels are subtracted for the rest of the
						// page. For example, ScreenH 768 gives a 672px tree.
						w.WriteStr("<div id=\"TREE\" class=TreeCnt style=\"width:" + Width + "px;height:" + 
							(w.ScreenH() - 96) + "px" + GetShowScrollbarStyle() + "\"" + ctxm + ">");
					} 
					else 
					{
						w.WriteStr("<div id=\"TREE\" class=TreeCnt style=\"width:" + Width + "px;height:" + 
							Height + "px" + GetShowScrollbarStyle() + "\"" + ctxm + ">");
					}
				}
			}
			else
			{
				if (MainFrm.ParamsObj().Theme.Equals("seattle"))
				{
				w.WriteStr("<div id=\"TREE\" class=TreeCnt style=\"width:100%;height:" + Height + "px"
					+ GetShowScrollbarStyle() + "\"" + ctxm + ">");
				}
				else
				{
					w.WriteStr("<div id=\"TREE\" class=TreeCnt style=\"width:" + Width + "px;height:" + 
						Height + "px" + GetShowScrollbarStyle() + "\"" + ctxm + ">");
				}
			}
			
			// Firefox gets the ULRootFX class and an inline width 88px narrower than the frame.
			w.WriteStr("<ul class=ULRoot"+(w.BrowserClass == Glb.BRWCLS_FIREFOX ? "FX style=\"width:"+(Width-88)+"px\"" : "")+">");

			if (DragAndDrop())
			{
				if (!w.UseRD)
				{
					w.DTTObj.AddMsg(2, iGuid, 179, "ATree.Render", "Tree " + Code + ": can't enable Drag&Drop (RD not active)");
				}
			}
			
			// Only roots are rendered here. Nodes with a parent are skipped at this level.
			foreach (ATreeNode n in Nodes)
			{
				if (n.Parent == null)
				{
					n.Render(w, pForm, ln, flDttChanged);
				}
			}
			
			w.WriteStr("</ul></div>");
		}

		/// <summary>
		/// Adds the node to the flat list and links it into its parent's list. A root addition
		/// instead marks the whole tree for redraw and a client cache reset.
		/// </summary>
		public void AddNode(ATreeNode n)
		{
			Nodes.Add(n);
			if (n.Parent != null)
			{
				n.Parent.AddNode(n);
			}
			else
			{
				set_RD(true);
				MainFrm.RD3AddEvent("rcache", GetRD3Ident());
				RD3ResendNodes = true;
			}
		}

		/// <summary>
		/// Removes the node and its children, drops its hash from the item-mode multi-selection,
		/// and clears the active selection if the node was active. Removing a root forces the root
		/// nodes to be resent.
		/// </summary>
		public void RemoveNode(ATreeNode n)
		{
			Nodes.Remove(n);
			n.RemoveChildren();
			if (!IsDO)
			{
				if (n.Selected())
				{
					SelectedNodes.Remove(n.HashKey);
				}
			}
			if (System.Object.ReferenceEquals(SelectedNode, n))
			{
				SelectedNode = null;
				RD3Change(0);
			}
			if (n.Parent == null)
			{
				set_RD(true);
				MainFrm.RD3AddEvent("rcache", GetRD3Ident());
				RD3ResendNodes = true;
			}
		}

		/// <summary>
		/// Linear search of Nodes by Key. It returns null when nothing matches.
		/// </summary>
		public ATreeNode GetNode(string Key)
		{
			foreach (ATreeNode n in Nodes)
			{
				if (n.Key.Equals(Key))
				{
					return n;
				}
			}
			return null;
		}

		//
		// Process * REQUEST * data
		//		
		public override void ProcessRequest(WebEntryPoint w, WebForm pForm, HttpRequest r, bool flData)
		{			
			// Each node's checkbox state arrives as a request parameter named F{form index}N{frame
			// index}N{key}S. For example, form 2, frame 1, key "5" gives "F2N1N5S". A null
			// parameter means the node was not posted and its state is left alone. A non-empty
			// value means ticked, and an empty value means unticked.
			if (flData)
			{
				IDVariant cancelevt = new IDVariant();
				bool flChg = false;
				foreach (ATreeNode n in Nodes)
				{
					string formev = w.GetParameter("F" + pForm.FormIdx + "N" + FrIndex + "N" + n.Key + "S");
					if (formev != null)
					{
						// A tick on an unselected node fires the selection event with the final
						// flag false. The selection is stored only if the event leaves cancelevt
						// false.
						if (formev.Length > 0 && !n.Selected())
						{
							flChg = true;
              w.DTTObj.SetRequestName("Tree Selection", "Tree " + Code + " node selection", 30);
							w.DTTObj.AddMsg(3, iGuid, 174, "ATree.ProcessRequest", "Tree " + Code + ": node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") selected");							
							w.DTTObj.AddTestItem(iGuid, 22, "Tree node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") selected",
								"", n.Key + "chk");
                            w.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona il nodo " + n.Name + " dell'albero");
							cancelevt = new IDVariant();
							if (this.IsDO)
							{
								if (n.Doc != null)
								{
									this.Parent.OnTreeChangeSelDoc(this, n.Doc, new IDVariant(true), cancelevt, new IDVariant(false));
								}
							}
							else
							{
								this.Parent.OnTreeChangeSelNode(this, new IDVariant(n.HashKey), new IDVariant(true), cancelevt, new IDVariant(false));
							}
							if (cancelevt.isFalse())
							{
								n.set_Selected(true);
								if (this.IsDO)
								{
									if (n.Doc != null)
									{
										n.Doc.set_Selected(true);
									}
								}
								else
								{
									SelectedNodes.Add(n.HashKey);
								}
							}
							n.set_RD(true);
						}
						if (formev.Length == 0 && n.Selected())
						{
							flChg = true;
              w.DTTObj.SetRequestName("Tree Selection", "Tree " + Code + " node selection", 30);
							w.DTTObj.AddMsg(3, iGuid, 174, "ATree.ProcessRequest", "Tree " + Code + ": node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") unselected");					
							w.DTTObj.AddTestItem(iGuid, 22, "Tree node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") unselected",
								"", n.Key + "chk");
                            w.DTTObj.AddHelpItem(0, 0, 0, 0, "Deseleziona il nodo " + n.Name + " dell'albero");
							cancelevt = new IDVariant();
							if (this.IsDO)
							{
								if (n.Doc != null)
								{
									this.Parent.OnTreeChangeSelDoc(this, n.Doc, new IDVariant(false), cancelevt, new IDVariant(false));
								}
							}
							else
							{
								this.Parent.OnTreeChangeSelNode(this, new IDVariant(n.HashKey), new IDVariant(false), cancelevt, new IDVariant(false));
							}
							if (cancelevt.isFalse())
							{
								n.set_Selected(false);
								if (this.IsDO)
								{
									if (n.Doc != null)
									{
										n.Doc.set_Selected(false);
									}
								}
								else
								{
									SelectedNodes.Remove(n.HashKey);
								}
							}
							n.set_RD(true);
						}
					}
				}
				// After all per-node events, one summary event with an empty node and the final
				// flag true tells the form the selection batch is over. It is fired at most once
				// per request.
				if (flChg)
				{
					if (this.IsDO)
					{
						this.Parent.OnTreeChangeSelDoc(this, null, new IDVariant(false), cancelevt, new IDVariant(true));
					}
					else
					{
						this.Parent.OnTreeChangeSelNode(this, new IDVariant(), new IDVariant(false), cancelevt, new IDVariant(true));
					}
				}
			}			
		}

		public override WebFrame SearchObject(string iCode)
		{
			// Matches either the frame Code or, when one is set, its iGuid.
			if (iCode.Equals(this.Code) || (this.iGuid != null && this.iGuid.Equals(iCode)))
			{
				return this;
			}
			else
			{				
				return null;
			}
		}

		public override bool HasCaptionCommands()
		{
			return true;
		}
		
		/// <summary>
		/// Clears the Mask bits of the item's RoleFlags and ORs in Flags. For example, RoleFlags 5
		/// (101), Mask 1, Flags 0 gives 4 (100). Bits of Flags outside Mask are set as well.
		/// </summary>
		public void SetRoleFlags(int ItemIdx, int Flags, int Mask)
		{
			ItemList[ItemIdx].RoleFlags = (ItemList[ItemIdx].RoleFlags & ~Mask) | Flags;
		}

		/* aggiunge una riga di traccia e ritorna se traceInfo deve essere chiamata */
		internal bool DTTTrace(WebEntryPoint w)
		{
			// Returns whether the trace item was accepted. Callers pass the result to node
			// rendering as flDttChanged. The token records enabled and visible as -1 for true and
			// 0 for false.
			string ss = "";
			if (w.DTTObj.AddTraceItem(iGuid, 5, "ATree.Render", ""))
			{
				w.DTTObj.AddTraceToken(iGuid, 9, "Tree.Caption", Parent.Frames[FrIndex].Caption, ss="E="+(Enabled() ? -1 : 0)+" V="+(Visible ? -1 : 0));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Re-renders only the nodes flagged for redraw. Each one is written into a cleared ResBuf
		/// and sent with the target id F{form index}N{frame index}I{key}.
		/// </summary>
		public override void RenderDifference(WebEntryPoint w)
		{
			bool flDttChanged = DTTTrace(w);
			foreach (ATreeNode n in Nodes)
			{
				if (n.RD())
				{
					w.ResBuf.Length = 0;
					n.Render(w, Parent, 0, flDttChanged);
					w.SendRenderCmd("F" + Parent.FormIdx + "N" + FrIndex + "I" + n.Key);
				}						
			}
		}

		public override void ResetRD()
		{
			base.ResetRD();
			foreach (ATreeNode n in Nodes)
			{
				n.ResetRD();
			}
		}

		public bool IsActive()
		{
			return iIsActive; 
		}

		/// <summary>
		/// Property 6 becomes the "act" attribute. During a full-tree RD3 render, an active tree
		/// also adds bit 4 to CheckEventDef.
		/// </summary>
		public void set_IsActive(bool b)
		{
			if (iIsActive != b)
			{
				iIsActive = b;
				RD3Change(6);
				set_RD(true);
			}
		}

		public IDDocument Document()
		{
			return IDDoc;
		}

		/// <summary>
		/// Switches to document mode with one root node for d, discarding all existing nodes and
		/// any collection. A null document leaves the tree empty. The client cache reset is
		/// requested in both cases.
		/// </summary>
		public void set_Document(IDDocument d)
		{
			Nodes.Clear();
			IDColl = null;
			IDDoc = d;
			IsDO = true;
			if (d != null)
			{
				DOCreateRootNode(d);
			}
			MainFrm.RD3AddEvent("rcache", GetRD3Ident());
			RD3ResendNodes = true;
		}

		public IDCollection Collection()
		{
			return IDColl;
		}

		/// <summary>
		/// IDColl is cleared before DOCreateRootNodes so that the call takes its plain branch and
		/// creates a root for every document. It then stores c as the new IDColl.
		/// </summary>
		public void set_Collection(IDCollection c)
		{		
			Nodes.Clear();
			IDColl = null;
			IDDoc = null;
			IsDO = true;
			if (c != null)
			{
				DOCreateRootNodes(c);
			}
			MainFrm.RD3AddEvent("rcache", GetRD3Ident());
			RD3ResendNodes = true;
		}

		public ATreeNode DOCreateRootNode(IDDocument d)
		{			
			return DOCreateRootNode(d, null);
		}

		public ATreeNode DOCreateRootNode(IDDocument d, ATreeNode p)
		{
			return DOCreateRootNode(d, p, 0);
		}

		/// <summary>
		/// Creates a node for an undeleted document under parent p (null for a root), with column
		/// index ci, and adds it through AddNode. A deleted document yields null and no node.
		/// Documents that cannot have children start as AlreadyExpanded, so no expansion query is
		/// ever run for them.
		/// </summary>
		public ATreeNode DOCreateRootNode(IDDocument d, ATreeNode p, int ci)
		{						
			if (d.Deleted())
			{
				return null;
			}
			else
			{			
				ATreeNode n = new ATreeNode();
				NCounter++;
				n.Key = NCounter + "";
				n.ColIdx = ci;
				n.TreeObj = this;
				n.Parent = p;				
				n.AlreadyExpanded = !d.MayHaveChildren();
				n.SetDocument(d);
				// The DO_CANCHECK and DO_CLASSNAME properties are optional. An index of 0 or less,
				// or a NULL value, leaves CanBeChecked true and ClassName unchanged. Any non-zero
				// DO_CANCHECK value allows checking.
				int idx = d.GetPropertyIndex("DO_CANCHECK", false, true);
				n.CanBeChecked = true;
				if (idx > 0)
				{
					IDVariant Prop = d.GetPropByIndex(idx);
					if (Prop.Type != IDVariant.NULL)
					{
						n.CanBeChecked = Prop.intValue() != 0;
					}
				}
				idx = d.GetPropertyIndex("DO_CLASSNAME", false, true);
				if (idx > 0)
				{
					IDVariant Prop = d.GetPropByIndex(idx);
					if (Prop.Type != IDVariant.NULL)
					{
						n.ClassName = Prop.stringValue();
					}
				}
				AddNode(n);
				return n;
			}
		}

		/// <summary>
		/// Builds root nodes from a collection. When c is not the current IDColl, it creates a root
		/// for every undeleted document. When c is the current IDColl, it synchronises instead:
		/// deleted documents lose their node, and documents without a root node get one. Roots
		/// whose documents are deleted, hidden or no longer in the collection are then removed.
		/// </summary>
		internal void DOCreateRootNodes(IDCollection c)
		{
			c.set_UIBound(true);
			c.set_UIMode(true);
			c.MoveFirst();
			while (!c.IsEof())
			{
				if (this.IDColl == c)
				{
					IDDocument d = c.GetAt();
					ATreeNode n = DOGetNode(d);
					if (d.Deleted())
					{
						if (n != null)
						{
							RemoveNode(n);
						}
					}
					else
					{
						// A document whose only node is a child elsewhere in the tree still needs
						// its own root, so that node is ignored here.
						if (n != null && n.Parent != null)
						{
							n = null;
						}
						if (n == null)
						{
							DOCreateRootNode(d);
						}
					}
				}
				else
				{
					DOCreateRootNode(c.GetAt());
				}
				c.MoveNext();
			}
			if (this.IDColl == c)
			{
				// Iterates a copy because RemoveNode modifies Nodes.
				ArrayList nodi = new ArrayList(Nodes);
				foreach (ATreeNode n_ in nodi)
				{
					ATreeNode n = n_;
					if (n.Doc != null && (n.Doc.Deleted() || n.Doc.Hidden()))
					{
						RemoveNode(n);
					}
					if (n.Doc != null && n.Parent == null)
					{
						if (n.Doc.ParentCollection() != this.IDColl || !IDColl.Find(n.Doc))
						{
							RemoveNode(n);
						}
					}
				}
			}
			IDColl = c;
			UpdCount = c.UpdateCount();
			c.set_UIMode(false);
		}

		/// <summary>
		/// Identity comparison: the node holding this exact document instance, or null.
		/// </summary>
		public ATreeNode DOGetNode(IDDocument d)
		{
			foreach (ATreeNode n in Nodes)
			{
				if (System.Object.ReferenceEquals(n.Doc, d))
				{
					return n;
				}				
			}
			return null;
		}

		/// <summary>
		/// Selects document d, expanding all of its ancestors first, and fires the activate event
		/// through FireNodeClick with a null entry point. On mobile, all expanded nodes are
		/// collapsed first and a resetTree event is queued. Afterwards the expansion state is
		/// re-sent in full if any node's expansion changed. Otherwise the reset event is cancelled.
		/// </summary>
		public void DOActivate(IDDocument d)
		{
			RD3Event ev = null;
			ArrayList archExpand = new ArrayList();
			if (MainFrm.IsMobile())
			{
				ev = MainFrm.RD3AddEvent("resetTree", this.GetRD3Ident());
				foreach (ATreeNode n in Nodes)
				{
					if (n.Expanded)
					{
						n.Expanded = false;
						archExpand.Add(n);
					}
				}
			}
			ATreeNode nd = DOFindAndExpandNode(d);
			if (nd != null)
			{
				FireNodeClick(nd, null);
			}
			else
			{
				// Nothing was activated, so the queued client reset is suppressed.
				if (ev != null)
				{
					ev.DontSend = true;
				}
			}
			if (MainFrm.IsMobile())
			{
				// Nodes that stayed collapsed are redrawn with their expansion change flagged.
				// Nodes that were re-expanded have that change bit cleared with RD3Change(1,
				// false).
				foreach (ATreeNode n in archExpand)
				{
					if (!n.Expanded)
					{
						n.set_RD(true);
						n.RD3Change(1);
					}
					else
					{
						n.RD3Change(1, false);
					}
				}
				bool flChgRec = false;
				foreach (ATreeNode n in Nodes)
				{
					if (n.isRD3Changed(1))
					{
						flChgRec = true;
						break;
					}
				}
				// After a client reset, the client needs the state of every open node, so all
				// expanded nodes are flagged once any expansion changed.
				if (flChgRec)
				{
					foreach (ATreeNode n in Nodes)
					{
						if (n.Expanded)
						{
							n.RD3Change(1);
						}
					}
				}
				else
				{
					if (ev != null)
					{	
						ev.DontSend = true;
					}
				}
			}
		}

		public void DOExpand(IDDocument d)
		{
			DOExpand(d, true);
		}

		/// <summary>
		/// Expands (Exp = true) or collapses document d's node, or every node when d is null.
		/// Mobile refuses to expand the whole tree. For a single document on mobile, the path to it
		/// is opened first with DOFindAndExpandNode.
		/// </summary>
		public void DOExpand(IDDocument d, bool Exp)
		{
			RD3Event ev = null;
			ArrayList archExpand = new ArrayList();
			ATreeNode nd;
			if (MainFrm.IsMobile())
			{
				if (d == null)
				{
					if (Exp)
					{
						MainFrm.DTTObj.AddMsg(3, iGuid, 177, "ATree.ExpandNode", "Tree " + Code + ": can't Expand all tree in a Mobile Application");
						return;
					}
				}
				ev = MainFrm.RD3AddEvent("resetTree", this.GetRD3Ident());
				foreach (ATreeNode n in Nodes)
				{
					if (n.Expanded)
					{
						n.Expanded = false;
						archExpand.Add(n);
					}
				}
			}
			ArrayList nodi = new ArrayList();
			if (d == null)
			{				
				int nnod = 0;
				// Expanding loads children that themselves need expanding, so the pass repeats
				// until a pass leaves Nodes.Count unchanged.
				while (nnod != Nodes.Count)
				{
					nnod = Nodes.Count;
					foreach (ATreeNode nd_ in Nodes)
					{
						nd = nd_;
						if (Exp != nd.Expanded)
						{
							nodi.Add(nd);
						}
					}				
					foreach (ATreeNode nd_ in nodi)
					{
						nd = nd_;
						// DOExpand runs only when expanding a node not yet loaded or collapsing an
						// open one. Afterwards the Expanded flag is forced to Exp and flagged for
						// redraw if it still differs.
						if ((Exp && !nd.AlreadyExpanded) || (!Exp && nd.Expanded))
						{
							nd.DOExpand();
						}
						if (nd.Expanded != Exp)
						{
							nd.Expanded = Exp;
							nd.set_RD(true);
							nd.RD3Change(1);
						}
					}
				}
				// This return for the whole-tree case leaves out the mobile bookkeeping that
				// follows.
				return;
			}
			else
			{
				if (MainFrm.IsMobile())
				{
					DOFindAndExpandNode(d);					
				}
				nd = DOGetNode(d);
				if (nd != null)
				{
					if (Exp && !nd.AlreadyExpanded)
					{
						nd.DOExpand();
					}
					if (nd.Expanded != Exp)
					{
						nd.Expanded = Exp;
						nd.set_RD(true);
						nd.RD3Change(1);
					}
				}
			}
			if (MainFrm.IsMobile())
			{
				foreach (ATreeNode n in archExpand)
				{
					if (!n.Expanded)
					{
						n.set_RD(true);
						n.RD3Change(1);
					}
					else
					{
						n.RD3Change(1, false);
					}
				}
				bool flChgRec = false;
				foreach (ATreeNode n in Nodes)
				{
					if (n.isRD3Changed(1))
					{
						flChgRec = true;
						break;
					}
				}
				if (flChgRec)
				{
					foreach (ATreeNode n in Nodes)
					{
						if (n.Expanded)
						{
							n.RD3Change(1);
						}
					}
				}
				else
				{
					if (ev != null)
					{	
						ev.DontSend = true;
					}
				}
			}
		}

		public IDDocument ActiveDocument()
		{
			if (SelectedNode != null)
			{
				return SelectedNode.Doc;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same as DOActivate, including the activate event.
		/// </summary>
		public void set_ActiveDocument(IDDocument d)
		{
			DOActivate(d);
		}

		public void DORefresh(IDDocument d)
		{
			DORefresh(d, false);
		}
	
		/// <summary>
		/// Refreshes document d's node, or every root document's node when d is null. With
		/// FlChildren, already-loaded children are reloaded from scratch. The expanded nodes
		/// recorded at the start are re-expanded afterwards, and the active node is restored by
		/// document identity without firing events.
		/// </summary>
		public void DORefresh(IDDocument d, bool FlChildren)
		{
			bool fl_mobile = MainFrm.IsMobile();
			ATreeNode n = null;
			IDDocument dd;
			ArrayList archExpand = new ArrayList();
			ArrayList archRefresh = new ArrayList();
			IDDocument savedDoc = null;			
			savedDoc = ActiveDocument();
			// Records expanded nodes by their document rather than by node object, because
			// reloading children creates new nodes for the same documents.
			foreach(ATreeNode n_ in Nodes)
			{
				n = n_;
				if (n.Expanded)
				{
					archExpand.Add(n.Doc);
					if (fl_mobile)
					{
						n.Expanded = false;
					}
				}
			}
			if (fl_mobile)
			{
				MainFrm.RD3AddEvent("resetTree", this.GetRD3Ident());
			}
			if (d == null)
			{
				foreach (ATreeNode n_ in Nodes)
				{
					n = n_;
					if (n.Doc != null)
					{
						IDDocument parent_ = n.Doc.Parent();
						if (parent_ == null)
						{
							archRefresh.Add(n.Doc);
						}
					}
				}
				MainFrm.RD3AddEvent("rcache", GetRD3Ident());
				RD3ResendNodes = true;
			}
			else
			{
				archRefresh.Add(d);
			}
			foreach (IDDocument dd_ in archRefresh)
			{
				dd = dd_;
				n = DOGetNode(dd);
				if (n != null)
				{				
					// Passing null updates the node itself without adding nodes.
					n.DOUpdateNode(null); // update di senza aggiunta di nodi
					if (FlChildren && n.AlreadyExpanded)
					{
						n.set_RD(true);
						n.RemoveChildren();
						// After the children are removed, AlreadyExpanded is reset from
						// MayHaveChildren. A node that was open is collapsed and expanded again so
						// that its children are reloaded.
						n.AlreadyExpanded = !n.Doc.MayHaveChildren();
						if (n.Expanded)
						{
							n.Expanded = false;
							n.DOExpand();
						}
						n.RD3Change(0);
						n.RD3Change(1);
					}
				}				
			}
			foreach (IDDocument dd_ in archExpand)
			{
				dd = dd_;
				n = DOGetNode(dd);
				if (n != null && !n.Expanded)
				{
					// Nodes whose children are still loaded only need the flag and icon updated.
					// The others are loaded again through DOExpand.
					if (n.AlreadyExpanded)
					{
						n.Expanded = true;
						n.set_RD(true);
						n.DOUpdateIcon();
						n.RD3Change(1);
					}
					else
					{
						n.DOExpand();
					}
				}
			}
			if (savedDoc != null)
			{
				// SelectedNode is set directly, not through FireNodeClick, so restoring the
				// selection raises no activate event.
				if (!System.Object.ReferenceEquals(savedDoc, ActiveDocument()))
				{
					n = DOGetNode(savedDoc);
					if (n != null)
					{
						SelectedNode = n;
						RD3Change(0);
					}
				}
			}			
		}

		//=================================================================
		// solo x uso interno di framework, nessuna notifica, 
		// se non ci sono nodi gestiti non fa nulla
		//=================================================================
		private ATreeNode DOFindAndExpandNode(IDDocument d)
		{
			ATreeNode n = null, nn;
			IDDocument dd;
			ArrayList archfree = new ArrayList();
			dd = d;
			while (dd != null)
			{
				n = DOGetNode(dd);
				if (n != null)
				{									
					break;
				}
				archfree.Add(dd);				
				dd = dd.Parent();
			}
			while (!System.Object.ReferenceEquals(dd, d) && n != null && archfree.Count > 0)
			{											
				n.DOUpdateNode(null); // update di senza aggiunta di nodi
				if (!n.AlreadyExpanded)
				{										
					n.DOExpand();
				}
				// Pops the last entry, which is the document closest to the node just expanded.
				dd = (IDDocument)archfree[archfree.Count - 1];
				archfree.RemoveAt(archfree.Count - 1);
				n = DOGetNode(dd);												
			}
			n = DOGetNode(d);
			if (n != null)
			{
				nn = n.Parent;
			}
			else
			{
				nn = null;
			}
			while (nn != null)
			{										
				if (!nn.Expanded)
				{					
					nn.Expanded = true;
					nn.set_RD(true);
					nn.DOUpdateIcon();
					nn.RD3Change(1);
				}											
				nn = nn.Parent;
			}
			if (n != null)
			{
				if (System.Object.ReferenceEquals(n.Doc, d))
				{
					return n;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		//=================================================
		// Cerca un nodo con memoizzazione delle chiavi espanse
		// per indicare nel testo quali chiavi sono state analizzate
		// e per determinare se la funzione Hash ha prodotto un errore
		// Parametri:
		// - w               WebEntryPoint
		// - HashKey         Chiave da cercare
		// - ExecAllQuery    se true effettua le query di espansione dei nodi
		// - ExpOnlySel      se true cerca l'elemento tra quelli visualizzati
		//=================================================
		private ATreeNode GetNodeByHash(WebEntryPoint w, string HashKey)
		{
			return GetNodeByHash(w, HashKey, false, true);
		}

		private ATreeNode GetNodeByHash(WebEntryPoint w, string HashKey, bool ExecAllQuery)
		{
			return GetNodeByHash(w, HashKey, ExecAllQuery, true);
		}

		/// <summary>
		/// Finds the first node whose HashKey equals HashKey and opens the path to it. With
		/// ExecAllQuery, unloaded nodes are expanded until a match appears or no new nodes arrive.
		/// With ExpOnlySel false, nodes already expanded stay open, because their hashes join the
		/// kept set. With ExpOnlySel true, only the found node's ancestors stay open. Any exception
		/// results in null.
		/// </summary>
		private ATreeNode GetNodeByHash(WebEntryPoint w, string HashKey, bool ExecAllQuery, bool ExpOnlySel)
		{
			ATreeNode n = null, n1 = null;
			int k, j;			
			ArrayList archHashTrav = new ArrayList();
			try
			{
				// Pre-filling the kept set with the hashes of expanded nodes also detects two
				// expanded nodes sharing a HashKey. Collection stops at the first duplicate, and a
				// message is logged.
				if (!ExpOnlySel)
				{
					bool flErrHash = false;
					foreach (ATreeNode n_ in Nodes)
					{
						n = n_;
						if (n.Expanded)
						{
							if (!flErrHash)
							{
								if (archHashTrav.Contains(n.HashKey))
								{
									flErrHash = true;
									break;
								}
							}
							archHashTrav.Add(n.HashKey);
						}					
					}
					if (flErrHash)
					{
						w.DTTObj.AddMsg(2, iGuid, 186, "ATree.GetNodeByHash", "Tree " + Code + ": the Hash function has the same value for different nodes (HashKey = " + n.HashKey + ")"); 
					}
				}
				bool flAgain = false; // Per il branch di ricerca di un nodo che viene gestito da un'altra collection
				k = 0;
				while(!flAgain)
				{
					flAgain = true;
					// Starts at k because earlier indices were searched in a previous round.
					for (j = k; j < Nodes.Count; j++)
					{
						if (((ATreeNode)Nodes[j]).HashKey.Equals(HashKey))
						{
							n1 = ((ATreeNode)Nodes[j]);
							break;
						}					
					}
					if (n1 == null)
					{
						if (ExecAllQuery)
						{
							// Expands unloaded nodes from k on. The first one that adds nodes ends
							// this round, and the search restarts from its index because the new
							// children follow it in the list.
							for (j = k; j < Nodes.Count; j++)
							{
								if (!((ATreeNode)Nodes[j]).AlreadyExpanded)
								{
									int nodi = Nodes.Count;
									((ATreeNode)Nodes[j]).ToggleExpansion(w);
									k = j; // Le query aggiungono sempre elementi...
									if (Nodes.Count != nodi)
									{
										flAgain = false;
										break;
									}
								}
							}
						}
					}
				}
				if (n1 != null)
				{
					// Adds the found node's ancestors to the kept set. The found node itself is
					// not added, so its own expansion state is left unless it was already in the
					// set.
					n = n1.Parent;
					while (n != null)
					{
						if (!archHashTrav.Contains(n.HashKey))
						{
							archHashTrav.Add(n.HashKey);
						}
						n = n.Parent;
					}
					foreach (ATreeNode n_ in Nodes)
					{
						n = n_;
						// Collapses open nodes outside the kept set and opens kept nodes that are
						// closed. Opening goes through ToggleExpansion, which may load children.
						if (!archHashTrav.Contains(n.HashKey) && n.Expanded)
						{
							n.Expanded = false;
							n.set_RD(true);
							n.RD3Change(1);
						}
						if (archHashTrav.Contains(n.HashKey) && !n.Expanded)
						{
							n.ToggleExpansion(w);
						}
					}
					return n1;
				}
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		public void ActivateNode(WebEntryPoint w, IDVariant HashKey)
		{
			ActivateNode(w, HashKey, false, true);
		}

		public void ActivateNode(WebEntryPoint w, IDVariant HashKey, bool ExecAllQuery)
		{
			ActivateNode(w, HashKey, ExecAllQuery, true);
		}

		/// <summary>
		/// Finds the node by HashKey, opening the path to it, and fires the activate event unless
		/// the node is already the selection. Mobile always restricts the lookup to the path
		/// (ExpOnlySel = true) and wraps the work in a resetTree event. That event is suppressed
		/// when nothing changed.
		/// </summary>
		public void ActivateNode(WebEntryPoint w, IDVariant HashKey, bool ExecAllQuery, bool ExpOnlySel)
		{
			ATreeNode n = null;
			RD3Change(0);
			RD3Event ev = null;
			if (w.IsMobile())
			{
				ExpOnlySel = true;
				ev = w.RD3AddEvent("resetTree", this.GetRD3Ident());
			}
			n = GetNodeByHash(w, HashKey.stringValue(), ExecAllQuery, ExpOnlySel);
			if (n != null)
			{
				if (!System.Object.ReferenceEquals(SelectedNode, n))
				{
					FireNodeClick(n, w);
				}
				else
				{
					if (ev != null)
					{	
						ev.DontSend = true;
					}
					w.DTTObj.AddMsg(3, iGuid, 175, "ATree.ActivateNode", "Tree " + Code + ": node with Hash = " + HashKey + " is already activated");
				}
			}
			else
			{
				if (ev != null)
				{	
					ev.DontSend = true;
				}
				w.DTTObj.AddMsg(2, iGuid, 176, "ATree.ActivateNode", "Tree " + Code + ": can't find tree node with Hash = " + HashKey);
			}
			if (w.IsMobile())
			{
				bool flChgRec = false;
				foreach (ATreeNode n2 in Nodes)
				{
					if (n2.isRD3Changed(1))
					{
						flChgRec = true;
						break;
					}
				}
				if (flChgRec)
				{
					foreach (ATreeNode n2 in Nodes)
					{
						if (n2.Expanded)
						{
							n2.RD3Change(1);
						}
					}
				}
				else
				{
					if (ev != null)
					{	
						ev.DontSend = true;
					}
				}
			}
			set_RD(true);
		}

		public IDVariant GetActiveNode()
		{
			if (SelectedNode != null)
			{
				return new IDVariant(SelectedNode.HashKey);
			}
			else
			{
				return new IDVariant("");
			}
		}

		/// <summary>
		/// Returns the parent's HashKey of the first node with the given hash, or "" for a root or
		/// an unknown hash.
		/// </summary>
		public IDVariant GetParentNode(IDVariant HashKey)
		{
			ATreeNode n = null;
			foreach (ATreeNode n1 in Nodes)
			{
				if (n1.HashKey.Equals(HashKey.stringValue()))
				{
					n = n1;
					break;
				}
			}
			if (n != null && n.Parent != null)
			{
				return new IDVariant(n.Parent.HashKey);
			}
			else
			{
				return new IDVariant("");
			}
		}

		/// <summary>
		/// With an empty hash, it returns the size of the whole flat Nodes list, descendants
		/// included, not only the roots. Otherwise it returns the child count of the first matching
		/// node, or 0.
		/// </summary>
		public IDVariant GetChildrenCount(IDVariant HashKey)
		{
			ATreeNode n = null;
			if (HashKey.stringValue().Equals(""))
			{
				return new IDVariant(Nodes.Count);
			}
			foreach (ATreeNode n1 in Nodes)
			{
				if (n1.HashKey.Equals(HashKey.stringValue()))
				{
					n = n1;
					break;
				}
			}
			if (n != null && n.Nodes != null)
			{
				return new IDVariant(n.Nodes.Count);
			}
			else
			{
				return new IDVariant(0);
			}
		}

		/// <summary>
		/// idx is zero-based. An empty hash indexes the flat Nodes list, and any other hash indexes
		/// the matching node's children. An index out of range makes the ArrayList indexer throw,
		/// while an unknown hash returns "".
		/// </summary>
		public IDVariant GetChildrenNode(IDVariant HashKey, IDVariant idx)
		{
			ATreeNode n = null;
			if (HashKey.stringValue().Equals(""))
			{
				return new IDVariant(((ATreeNode)Nodes[idx.intValue()]).HashKey);
			}
			foreach (ATreeNode n1 in Nodes)
			{
				if (n1.HashKey.Equals(HashKey.stringValue()))
				{
					n = n1;
					break;
				}
			}
			if (n != null && n.Nodes != null)
			{
				return new IDVariant(((ATreeNode)n.Nodes[idx.intValue()]).HashKey);
			}
			else
			{
				return new IDVariant("");
			}
		}

		public IDVariant GetSelectedCount()
		{
			if (SelectMulti() && !IsDO)
			{
				return new IDVariant(SelectedNodes.Count);
			}
			else
			{
				return new IDVariant(0);
			}
		}

		/// <summary>
		/// idx is zero-based into SelectedNodes, in the order selections were added.
		/// </summary>
		public IDVariant GetSelectedNode(IDVariant idx)
		{
			if (SelectMulti() && !IsDO)
			{
				return new IDVariant((string)SelectedNodes[idx.intValue()]);
			}
			else
			{
				return new IDVariant("");
			}
		}

		public void ExpandNode(WebEntryPoint w, IDVariant HashKey)
		{
			ExpandNode(w, HashKey, true, true);
		}

		public void ExpandNode(WebEntryPoint w, IDVariant HashKey, bool Exp)
		{
			ExpandNode(w, HashKey, Exp, true);
		}

		/// <summary>
		/// Expands or collapses the node with the given hash, or the whole tree when the hash is
		/// empty. Whole-tree requests first make GetNodeByHash load every unloaded node
		/// (ExecAllQuery = true) and then toggle every node whose state differs. On mobile,
		/// expand-all is refused, lookups keep only the path open, and a node already expanded is
		/// left as it is with the client reset suppressed.
		/// </summary>
		public void ExpandNode(WebEntryPoint w, IDVariant HashKey, bool Exp, bool ExpOnlySel)
		{			
			ATreeNode n = null;			
			if (HashKey.stringValue().Equals(""))
			{
				ExpOnlySel = false;
			}
			bool flAsIs = false;
			RD3Event ev = null;
			if (w.IsMobile())
			{
				ExpOnlySel = true;
				if (HashKey.stringValue().Equals(""))
				{
					if (Exp)
					{
						w.DTTObj.AddMsg(3, iGuid, 177, "ATree.ExpandNode", "Tree " + Code + ": can't Expand all tree in a Mobile Application");
						return;
					}
				}
				ev = w.RD3AddEvent("resetTree", this.GetRD3Ident());
				// Mobile pre-check with ExpOnlySel false, so nothing is collapsed yet. It only
				// reveals whether the target is already open, which sets flAsIs.
				n = GetNodeByHash(w, HashKey.stringValue(), HashKey.stringValue().Equals(""), false);
				if (n != null && n.Expanded)
				{
					if (Exp)
					{
						flAsIs = true;						
						n = null;
					}
				}
			}
			n = GetNodeByHash(w, HashKey.stringValue(), HashKey.stringValue().Equals(""), ExpOnlySel);
			if (!HashKey.stringValue().Equals(""))
			{	
				if (n != null)
				{
					// A toggle is also needed when expansion is requested for a node marked
					// expanded whose children were never loaded.
					if (Exp != n.Expanded || (Exp && !n.AlreadyExpanded))
					{
						n.ToggleExpansion(w);
					}
				}
				else
				{
					w.DTTObj.AddMsg(3, iGuid, 177, "ATree.ExpandNode", "Tree " + Code + ": can't find tree node with Hash = " + HashKey);
					if (ev != null)
					{	
						ev.DontSend = true;
					}
				}
				if (w.IsMobile())
				{
					if (flAsIs)
					{
						ev.DontSend = true;
						return;					
					}
					bool flChgRec = false;
					foreach (ATreeNode n1 in Nodes)
					{
						if (n1.isRD3Changed(1))
						{
							flChgRec = true;
							break;
						}
					}
					if (flChgRec)
					{
						foreach (ATreeNode n1 in Nodes)
						{
							if (n1.Expanded)
							{
								n1.RD3Change(1);
							}
						}
					}
					else
					{
						ev.DontSend = true;
					}
				}
			}
			else
			{
				foreach (ATreeNode n_ in Nodes)
				{
					ATreeNode n1 = n_;
					if (Exp != n1.Expanded || (Exp && !n1.AlreadyExpanded))
					{
						n1.ToggleExpansion(w);
					}
				}
			}
			set_RD(true);
		}

		public void SelectNode(WebEntryPoint w, IDVariant HashKey)
		{
			SelectNode(w, HashKey, true);
		}

		/// <summary>
		/// Sets or clears the multi-selection state of the node with the given hash without firing
		/// selection events. In document mode, the node's document is updated. In item mode,
		/// SelectedNodes is updated.
		/// </summary>
		public void SelectNode(WebEntryPoint w, IDVariant HashKey, bool sel)
		{
			ATreeNode n = null;
			n = GetNodeByHash(w, HashKey.stringValue(), false, false);
			if (n != null)
			{
				if (!n.Selected())
				{
					if (sel)
					{
						n.set_Selected(true);
						n.set_RD(true);
						if (this.IsDO)
						{
							if (n.Doc != null)
							{
								n.Doc.set_Selected(true);
							}
						}
						else
						{
							SelectedNodes.Add(n.HashKey);
						}
					}
				}
				if (n.Selected())
				{
					if (!sel)
					{
						n.set_Selected(false);
						n.set_RD(true);
						if (this.IsDO)
						{
							if (n.Doc != null)
							{
								n.Doc.set_Selected(false);
							}
						}
						else
						{
							SelectedNodes.Remove(n.HashKey);
						}
					}
				}
			}
			else
			{
				w.DTTObj.AddMsg(3, iGuid, 178, "ATree.SelectNode", "Tree " + Code + ": can't find tree node with Hash = " + HashKey);
			}
			set_RD(true);
		}

		/// <summary>
		/// sel 0 clears every selection, 1 inverts each node, and 2 selects all. Any other value
		/// changes nothing but still requests a redraw. SelectedNodes is updated here in both
		/// modes.
		/// </summary>
		public void SelectAll(int sel)
		{	
			foreach (ATreeNode n_ in Nodes)
			{
				ATreeNode n = n_;
				if (sel == 0)
				{ // unselect All
					if (n.Selected())
					{
						SelectedNodes.Remove(n.HashKey);
					}
					n.set_Selected(false);		
				}
				else if (sel == 1)
				{ // select toggle
					if (n.Selected())
					{
						SelectedNodes.Remove(n.HashKey);
					}
					else
					{
						SelectedNodes.Add(n.HashKey);
					}
					n.set_Selected(!n.Selected());	
				}
				else if (sel == 2)
				{ // select all
					if (!n.Selected())
					{
						SelectedNodes.Add(n.HashKey);
					}
					n.set_Selected(true);	
				}
			}
			set_RD(true);		
		}

		public void ExpandNodesLevel(WebEntryPoint w, int Level)
		{
			ExpandNodesLevel(w, Level, true);		
		}

		/// <summary>
		/// Opens every node shallower than Level when Exp is true, and closes every node at depth
		/// Level or deeper when Exp is false. Roots have depth 0, so Level = 2 with Exp opens roots
		/// and their children and leaves grandchildren closed.
		/// </summary>
		public void ExpandNodesLevel(WebEntryPoint w, int Level, bool Exp)
		{
			IEnumerator en = Nodes.GetEnumerator();
			while (en.MoveNext())
			{
				ATreeNode n = (ATreeNode)en.Current;
				int lv = 0;
				ATreeNode nAux = n;
				// Counting stops one past Level, because deeper nodes only need to be known to
				// exceed it.
				while (nAux.Parent != null)
				{
					nAux = nAux.Parent;
					lv++;
					if (lv > Level)
					{
						break;
					}
				}
				if (Exp && lv < Level || !Exp && lv >= Level)
				{
					if (Exp != n.Expanded || (Exp && !n.AlreadyExpanded))
					{
						bool toggleDone = n.Expanded;
						n.ToggleExpansion(w);
						// A real change in expansion can add children to Nodes, which invalidates
						// the enumerator. Iteration restarts from the first node, and nodes
						// already handled are skipped because they now match Exp.
						if (toggleDone != n.Expanded)
						{
							en = Nodes.GetEnumerator(); // ToggleExpansion ha aggiunto elementi figli
						}
					}
				}
			}
			set_RD(true);
		}

		internal override string GetRD3Name()
		{
			return "tre";
		}

		/// <summary>
		/// Returns the client identifier of the first node with the given hash, followed by ":txt",
		/// or "" when no node matches.
		/// </summary>
		public String GetRD3NodeIdent(String HashKey)
		{
			foreach (ATreeNode n in Nodes)
			{
				if (n.HashKey.Equals(HashKey))
				{
					return n.GetRD3Ident() + ":txt";
				}
			}
			return "";
		}

		public String GetRD3DocIdent(IDDocument d)
		{
			ATreeNode n = DOGetNode(d);
			if (n != null)
			{
				return n.GetRD3Ident() + ":txt";
			}
			return "";
		}

		/// <summary>
		/// One change bit per property index 0..6, which SetRD3Property maps to sel, mul, ded, aoe,
		/// cms, ena and act.
		/// </summary>
		private BitArray RD3PropChg = new BitArray(7, false);

		internal void RD3Change(int idx)
		{
			RD3Change(idx, true);
		}

		internal void RD3Change(int idx, bool value)
		{
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}

		/// <summary>
		/// Client event settings. 7 has three bits set and 3 has two bits set. Each is sent only
		/// when it differs from that value.
		/// </summary>
		public int ClickEventDef = 7;
		public int ExpandEventDef = 7;
		public int FirstExpandDef = 7;
		public int CheckEventDef = 3;
		public string ExpandAnimationDef;

		/// <summary>
		/// Writes the tree's changes into the XML response. It starts from the base frame's
		/// element, or creates a "chg" element if properties changed or roots must be resent. It
		/// writes changed properties, or all non-default ones for a full tree, and then asks each
		/// root node to write its own differences. It returns the element only when something was
		/// written.
		/// </summary>
		internal override XMLNode RD3RenderDifferences(XMLNode mynode, XMLNode pnode, bool fulltree)
		{
			int ln = 0;
			bool flDttChanged = DTTTrace(MainFrm);
			
			bool flRetHelper = RD3Changed;
			XMLNode helper = base.RD3RenderDifferences(mynode, pnode, fulltree);
			if (mynode == null)
			{
				mynode = helper;
			}
			flRetHelper |= helper != null;
			if (mynode == null)
			{
				if (RD3Changed || RD3ResendNodes)
				{
					mynode = pnode.AddNewElement("chg");
					mynode.SetAttribute("id", GetRD3Ident());
					helper = mynode;
				}
			}
			if (fulltree || RD3Changed)
			{
				// For a full tree every property is visited, but SetRD3Property skips default
				// values. For a partial update, only flagged properties are written, defaults
				// included.
				for (int i = 0; i < RD3PropChg.Length; i++)
				{
					if (RD3PropChg[i] || fulltree)
					{
						SetRD3Property(i, mynode, fulltree);
					}
				}
				RD3Changed = false;
				RD3PropChg.SetAll(false);	
			}	
			if (fulltree)
			{				
				if (IsActive())
				{
					// ORed into the field itself, so the bit stays set for later renders even if
					// the tree becomes inactive.
					CheckEventDef |= 4;
				}
				if (ClickEventDef != 7) // 111
				{
					mynode.SetAttribute("clk", ClickEventDef.ToString());
				}
				if (ExpandEventDef != 7) // 111
				{
					mynode.SetAttribute("xpc", ExpandEventDef.ToString());
				}
				if (FirstExpandDef != 7) // 111
				{
					mynode.SetAttribute("fex", FirstExpandDef.ToString());
				}
				if (CheckEventDef != 3) // 11
				{
					mynode.SetAttribute("chc", CheckEventDef.ToString());
				}
				if (ExpandAnimationDef != null)
				{
					mynode.SetAttribute("exa", ExpandAnimationDef);
				}
			}			
			// Resent or full trees place root nodes inside the tree's own element with full
			// content. Otherwise node differences go into the parent element.
			XMLNode pRoot = (fulltree || RD3ResendNodes) ? mynode : pnode;
			bool fullweb = RD3ResendNodes ? true : fulltree;
			foreach (ATreeNode n in Nodes)
			{
				if (n.Parent == null)
				{					
					flRetHelper |= n.RD3RenderDifference(pRoot, fullweb, ln, flDttChanged);
				}
			}				
			RD3ResendNodes = false;
			
			return flRetHelper ? helper : null;
		}

		/// <summary>
		/// nodef true, the full-tree case, means a property is written only when it differs from
		/// its default. The defaults are: no selection, single select, no drag and drop, activate
		/// on expand, no context menu, enabled, inactive.
		/// </summary>
		private void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx) 
			{
				case 0: 
					if (SelectedNode != null || !nodef)
					{
						t.SetAttribute("sel", SelectedNode != null ? SelectedNode.GetRD3Ident() : "");
					}
					break;
				case 4: 
					if (CtxMenuIdx != -1 || !nodef)
					{
						t.SetAttribute("cms", "cms:" + CtxMenuIdx);
					}
					break;
				case 1: 
					if (SelectMulti() || !nodef)
					{
						t.SetAttribute("mul", SelectMulti() ? "1" : "0");
					}
					break;
				case 2: 
					if (DragAndDrop() || !nodef)
					{
						t.SetAttribute("ded", DragAndDrop() ? "1" : "0");
					}
					break;
				case 3: 
					if (!ActivateOnExpand || !nodef)
					{
						t.SetAttribute("aoe", ActivateOnExpand ? "1" : "0");
					}
					break;
				case 6:
					if (IsActive() || !nodef)
					{
						t.SetAttribute("act", IsActive() ? "1" : "0");
					}
					break;
				case 5:
					if (!iEnabled || !nodef)
					{
						t.SetAttribute("ena", Enabled() ? "1" : "0");
					}
					break;
			}			
		}

		/// <summary>
		/// Applies a selection toggle sent by the client for the node with this key. It fires the
		/// selection event with the final flag false and sets NotifyFinalSelection so that
		/// RD3EndRequest sends the closing event. If cancelled, the node's change index 6 is
		/// flagged instead of the selection being stored.
		/// </summary>
		internal void RD3SelectNode(String key, bool sel)
		{
			ATreeNode n = GetNode(key);
			if (n != null)
			{
				if (n.Selected() != sel)
				{
					NotifyFinalSelection = true;
					IDVariant cancelevt = default(IDVariant);
					if (sel)
					{
            MainFrm.DTTObj.SetRequestName("Tree Selection", "Tree " + Code + " node selection", 30);
						MainFrm.DTTObj.AddMsg(3, iGuid, 174, "ATree.ProcessRequest", "Tree " + Code + ": node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") selected");							
						MainFrm.DTTObj.AddTestItem(iGuid, 22, "Tree node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") selected",
							"", n.Key + "chk");
                        MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Seleziona il nodo " + n.Name + " dell'albero");
					}
					else
					{
            MainFrm.DTTObj.SetRequestName("Tree Selection", "Tree " + Code + " node selection", 30);
						MainFrm.DTTObj.AddMsg(3, iGuid, 174, "ATree.ProcessRequest", "Tree " + Code + ": node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") unselected");					
						MainFrm.DTTObj.AddTestItem(iGuid, 22, "Tree node " + n.Name + " (" + (this.IsDO ? "DO" : ("Hash = " + n.HashKey)) + ") unselected",
							"", n.Key + "chk");
                        MainFrm.DTTObj.AddHelpItem(0, 0, 0, 0, "Deseleziona il nodo " + n.Name + " dell'albero");
					}
					cancelevt = new IDVariant();
					if (IsDO)
					{
						if (n.Doc != null)
						{
							this.Parent.OnTreeChangeSelDoc(this, n.Doc, new IDVariant(sel), cancelevt, new IDVariant(false));
						}
					}
					else
					{
						this.Parent.OnTreeChangeSelNode(this, new IDVariant(n.HashKey), new IDVariant(sel), cancelevt, new IDVariant(false));
					}
					if (cancelevt.isFalse())
					{
						n.set_Selected(sel);
						if (this.IsDO)
						{
							if (n.Doc != null)
							{
								n.Doc.set_Selected(sel);
							}
						}
						else
						{
							if (sel)
							{
								SelectedNodes.Add(n.HashKey);
							}
							else
							{
								SelectedNodes.Remove(n.HashKey);
							}	
						}
						n.set_RD(true);
					}
					else
					{
						n.RD3Change(6);
					}
				}
			}			
		}

		/// <summary>
		/// Fires the summary selection event, with no node and the final flag true, once per
		/// request after any RD3SelectNode changes, and then clears the flag.
		/// </summary>
		internal override void RD3EndRequest()
		{
			if (NotifyFinalSelection)
			{
				NotifyFinalSelection = false;
				if (this.IsDO)
				{
					this.Parent.OnTreeChangeSelDoc(this, null, new IDVariant(false), new IDVariant(), new IDVariant(true));
				}
				else
				{
					this.Parent.OnTreeChangeSelNode(this, new IDVariant(), new IDVariant(false), new IDVariant(), new IDVariant(true));
				}
			}
		}

		/// <summary>
		/// The node key is read between the first two colons of the par4 attribute. For example,
		/// "x:17:y" gives key "17". Without both colons, or for an unknown key, the event carries
		/// an empty hash and a null document. It returns whether a handler set Cancel.
		/// </summary>
		internal override bool RD3RawClick(int btn, int x, int y, int xb, int yb, bool dbl, XMLNode node) 
		{			
			string ss = node.GetAttribute("par4");
			int i1, i2;
			i1 = ss.IndexOf(":");
			i2 = ss.IndexOf(":", i1 + 1);
			string HashKey = "";
			IDDocument d = null;
			if (i1 > -1 && i2 > -1)
			{
				string name = ss.Substring(i1 + 1, i2 - i1 - 1);
				ATreeNode n = GetNode(name);
				if (n != null)
				{
					d = n.Doc;
					HashKey = n.HashKey;
				}
			}
			// Raw Event OnMouseDoubleClick/OnMouseClick		
			IDVariant Cancel = new IDVariant();		
			if (MainFrm != null)
			{
				string fnname = dbl ? "OnMouseDoubleClick" : "OnMouseClick"; 
				MainFrm.DTTObj.SetRequestName(fnname, "Tree"+Code+" " + fnname, 10);
				MainFrm.DTTObj.AddMsg(3, iGuid, 205, "Tree." + fnname, "Tree " + Code + ": firing event " + fnname);
			}
			if (dbl)
			{
				Parent.OnMouseDoubleClick(this, new IDVariant(btn), new IDVariant(x), new IDVariant(y), new IDVariant(xb), new IDVariant(yb), new IDVariant(HashKey), d, Cancel);
			}
			else
			{
				Parent.OnMouseClick(this, new IDVariant(btn), new IDVariant(x), new IDVariant(y), new IDVariant(xb), new IDVariant(yb), new IDVariant(HashKey), d, Cancel);
			}
			return Cancel.isTrue();
		}

	#region INTERNAL FUNCTIONS

	// Gestione evento OnGenericDrag..
	internal override void GenericDrag(XMLNode node, object dropobj)
	{
		int isCopy = int.Parse(node.GetAttribute("par1"));
		string objname = node.GetAttribute("obn");
		string objid = node.GetAttribute("oid");

		ATreeNode n = MainFrm.RD3FindNode(objname);
		ArrayList archSelDrag = new ArrayList();
		archSelDrag.Add(n);
		// se sono in multiselection mi carico tutti i nodi selezionati
		if (SelectMulti())
		{
			foreach (string s in SelectedNodes)
			{
				ATreeNode n1 = GetNodeByHash(MainFrm, s, false, false);
				if (n1 != null && !archSelDrag.Contains(n1))
				{
					archSelDrag.Add(n1);
				}
			}
		}
		foreach (ATreeNode n1 in archSelDrag)
		{
			n = n1;
			MainFrm.ActivedDocument = n.Doc;
			MainFrm.ActivedProperty = null;
			MainFrm.DTTObj.AddMsg(3, iGuid, 210, "ATree.OnGenericDrag", "Tree " + Code + ": firing event OnGenericDrag");
			IDVariant cancelevt = new IDVariant();
			Parent.OnGenericDrag(this, cancelevt, new IDVariant(isCopy), new IDVariant(n.HashKey));
			if (dropobj is WebFrame)
			{
				WebFrame wf = (WebFrame)dropobj;
				if (objid.StartsWith("tab") && wf.Parent != null && wf.FrIndex > -1 && wf.Parent.Frames[wf.FrIndex].InTabbed &&
					wf.Parent.Frames[wf.Parent.Frames[wf.FrIndex].TabIdx] != null)
				{
					OTabView wt = (OTabView)wf.Parent.Frames[wf.Parent.Frames[wf.FrIndex].TabIdx].Content;
					wt.GenericDrop(node, cancelevt);
				}
				else
				{
					wf.GenericDrop(node, cancelevt);
				}
			}
			if (dropobj is ACommand)
			{
				MainFrm.CmdObj.GenericDrop((ACommand)dropobj, cancelevt);
			}
		}		
	}

	/// <summary>
	/// Handles a drop onto the node named by oid. par1 is Ctrl, par2 and par3 are the coordinates,
	/// and par4 and par5 are Shift and Alt. After OnGenericDrop, if the drag carried an active
	/// document and the target has one, the same cancellable document drop chain as FireOnDropDoc
	/// runs, using MainFrm's current key states.
	/// </summary>
	internal override void GenericDrop(XMLNode node, IDVariant draginfo)
	{
		int ShiftKey = int.Parse(node.GetAttribute("par4"));
		int AltKey = int.Parse(node.GetAttribute("par5"));
		int CtrlKey = int.Parse(node.GetAttribute("par1"));
		int XCoord = int.Parse(node.GetAttribute("par2"));
		int YCoord = int.Parse(node.GetAttribute("par3"));
		string objid = node.GetAttribute("oid");

		ATreeNode n = MainFrm.RD3FindNode(objid);
		MainFrm.DTTObj.SetRequestName("Generic Drop", "Tree " + Code + " Generic Drop", 50);
		MainFrm.DTTObj.AddMsg(3, iGuid, 210, "ATree.OnGenericDrop", "Tree " + Code + ": firing event OnGenericDrop");

		IDVariant Cancel = new IDVariant();
		Parent.OnGenericDrop(this, draginfo, Cancel, new IDVariant(CtrlKey), new IDVariant(ShiftKey), 
			new IDVariant(AltKey), new IDVariant(XCoord), new IDVariant(YCoord), 
			new IDVariant(n.HashKey), n.Doc);

		if (Cancel.isFalse() && MainFrm.ActivedDocument != null && n.Doc != null)
		{
			try
			{
				n.Doc.OnDrop(MainFrm.ActivedDocument, new IDVariant(MainFrm.ShiftKey()), new IDVariant(MainFrm.AltKey()), new IDVariant(MainFrm.CtrlKey()), Cancel);
				if (Cancel.isFalse())
				{
					IDDocument NewDoc = MDOInit.StandardDrop(MainFrm.ActivedDocument, n.Doc, MainFrm.ShiftKey(), MainFrm.AltKey(), MainFrm.CtrlKey());
					if (NewDoc != null)
					{
						UpdateTree(null);
						this.DOActivate(NewDoc);
					}
				}
			}
			catch(System.Exception e)
			{	
				Parent.SetMessage(this, 3, e.Message, "", "TREE", 0, false);
			}
		}
	}

	#endregion
	}
}
