using System;
using System.Collections;

namespace com.obrivia.ids
{
	/// <summary>
	/// The timers of the application, built like CmdHandler: slot 0 is never used, a timer with
	/// IdxForm 0 belongs to the application and the others to their form.
	/// </summary>
	[Serializable]
	public class TimerHandler
	{
		public WebEntryPoint MainFrm = null;
		public ATimer[] Timers = new ATimer[0];
		public static int FilledTo = 0;

		public TimerHandler(WebEntryPoint p)
		{
			MainFrm = p;
			if (p.ParamsObj().MAX_TIMERS > 0)
				Timers = new ATimer[p.ParamsObj().MAX_TIMERS + 1];
		}

		/// <summary>
		/// Hands the timers of a component to the handler of its owner, which from then on ticks
		/// them; each keeps its Index, the number the component's TimerTickCB knows it by.
		/// </summary>
		public virtual void AppendTo(TimerHandler Dst)
		{
			if (Dst == null || Dst == this)
				return;
			int n = 0;
			for (int i = 1; i < Timers.Length; i++)
				if (Timers[i] != null) n++;
			if (n == 0)
				return;
			int to = Dst.Timers.Length < 1 ? 1 : Dst.Timers.Length;
			Array.Resize(ref Dst.Timers, to + n);
			for (int i = 1; i < Timers.Length; i++)
				if (Timers[i] != null)
					Dst.Timers[to++] = Timers[i];
		}

		/// <summary>Activates or deactivates the timers of the form FormIdx (0: the application's).</summary>
		public virtual void ActivateTimers(int FormIdx, bool Active)
		{
			for (int i = 1; i < Timers.Length; i++)
				if (Timers[i] != null && Timers[i].IdxForm == FormIdx)
					Timers[i].set_Active(Active);
		}

		/// <summary>Fires the timers whose time has come (server sessions, classic requests).</summary>
		public virtual void Tick(WebEntryPoint w)
		{
			for (int i = 1; i < Timers.Length; i++)
				if (Timers[i] != null)
					Timers[i].Tick(w);
		}

		/// <summary>
		/// Gives a new instance of a form (formidx: the low 16 bits are the form the timers were
		/// defined for) its own copies of that form's timers, as CmdHandler.OpenMultipleFormCS does
		/// for the command sets. Answers the offset from the first original timer to its copy, 0
		/// when the form has no timers.
		/// </summary>
		public virtual int OpenMultipleForm(int formidx)
		{
			int actidx = formidx & 0xFFFF, bg = 0, cont = 0, i, j;
			for (i = 1; i < Timers.Length; i++)
				if (Timers[i] != null && Timers[i].IdxForm == actidx)
				{
					if (bg == 0)
						bg = i;
					cont++;
				}

			if (cont == 0)
				return 0;

			for (i = 1; i < Timers.Length; i++)
				if (Timers[i] != null && Timers[i].IdxForm == formidx)
					return i - bg;

			int to = Glb.GetObjects(Timers, cont, FilledTo);
			if (to == 0)
			{
				to = Timers.Length;
				Array.Resize(ref Timers, to + cont);
			}
			for (j = cont - 1; j >= 0; j--)
			{
				Timers[to + j] = new ATimer();
				Timers[to + j].CopyFrom(Timers[bg + j]);
				Timers[to + j].IdxForm = formidx;
				Timers[to + j].Index = to + j;
				Timers[to + j].RD3NewObj = true;
			}
			return to - bg;
		}

		// RD3 interface methods
		public string GetRD3Ident() { return GetRD3Name(); }
		private string GetRD3Name() { return "tmh"; }

		/// <summary>
		/// With fulltree the handler is written as a full element holding its timers; otherwise an
		/// "ins" node carries the new timers and the changed ones add their "chg" nodes to pnode.
		/// A formidx of 0 or less renders every timer, otherwise only those of that form.
		/// </summary>
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree, int formidx)
		{
			XMLNode t = null;
			if (fulltree)
				t = pnode.AddNewElement(GetRD3Ident());
			else
				for (int i = 0; i < Timers.Length; i++)
					if (Timers[i] != null && Timers[i].RD3NewObj)
					{
						t = pnode.AddNewElement("ins");
						t.SetAttribute("parid", GetRD3Name());
						break;
					}
			if (t != null)
				t.SetAttribute("id", GetRD3Ident());

			bool retval = false;
			for (int i = 1; i < Timers.Length; i++)
			{
				ATimer tm = Timers[i];
				if (tm == null || (formidx > 0 && tm.IdxForm != formidx))
					continue;
				if (tm.RD3NewObj)
				{
					tm.RD3RenderDifferences(t, true);
					tm.RD3NewObj = false;
					retval = true;
				}
				else
					retval |= tm.RD3RenderDifferences(fulltree ? t : pnode, fulltree);
			}
			return retval;
		}
	}
}
