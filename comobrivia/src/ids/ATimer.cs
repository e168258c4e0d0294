using System;

namespace com.obrivia.ids
{
	[Serializable]
	public sealed class ATimer
	{
		private enum RD3Prop
		{
			Form = 0,
			Ticks = 1,
			Interval = 2,
			Enabled = 3
		}

		private const int TimerEventType = 7;
		private const int DebugActive = 3;
		private const int DebugTimerTick = 34;

		/// <summary>
		/// One change flag per RD3Prop value, indexed by its integer value. RD3RenderDifferences
		/// writes the flagged properties as attributes and then clears them.
		/// </summary>
		private System.Collections.BitArray RD3PropChg = new System.Collections.BitArray(4);
		public int IdxForm;
		public int Index;
		public string Code;
		public string iGuid;
		public int NumTicks;
		public int AttTicks;
		public int Interval;
		public long MilliSec;
		public long LastMilliSec;
		public long LastTick;
		public long NextTick;
		public bool InitialEnabled;
		public bool ServerSession;
		public int TickEventDef = TimerEventType;

		internal bool iEnabled;
		internal bool iPermanent;
		internal bool iActive;
		bool RD3Changed;
		internal bool RD3NewObj;

		public bool Active()
		{
			return iActive;
		}

		/// <summary>
		/// A change in active state is flagged as an Enabled change, because the rendered "ena"
		/// value comes from bEnabled(), which combines iEnabled with iActive.
		/// </summary>
		public void set_Active(bool b)
		{
			if (iActive != b)
				RD3Change((int)RD3Prop.Enabled);
			iActive = b;

			if (b && InitialEnabled)
				set_bEnabled(true);
		}

		public bool bEnabled()
		{
			return iEnabled && Active();
		}

		public void set_bEnabled(bool b)
		{
			if (iEnabled != b)
				RD3Change((int)RD3Prop.Enabled);
			iEnabled = b;

			// A timer whose countdown reached zero gets its full count back on re-enabling. With
			// NumTicks 0, AttTicks stays 0 and no count applies.
			if (iEnabled && AttTicks == 0 && NumTicks > 0)
				AttTicks = NumTicks; // restart counter

			if (iEnabled && !iPermanent)
			{
				// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds.
				// Non-permanent timers restart their schedule from now, with the first firing
				// Interval seconds later.
				LastMilliSec = DateTime.Now.Ticks / 10000;
				LastTick = LastMilliSec; // Last tick is the Time of the Last Firing
				NextTick = LastMilliSec + 1000 * Interval; // Next tick is the Time of the Next Firing
			}
		}

		public bool bPermanent()
		{
			return iPermanent;
		}

		public void set_bPermanent(bool b)
		{
			iPermanent = b;
		}

		public void Tick(WebEntryPoint w)
		{
			long l;
			bool changed = false;
			WebForm wf = null;

			if (!iActive || !iEnabled)
				return;

			// Fires only when strictly more than MilliSec ms have passed. For example, MilliSec
			// 500 and LastMilliSec 1000 fire at 1501 but not at 1500.
			if (Interval == 0) // legacy behaviour if Interval 0: period given in milliseconds
			{
				DateTime dt = DateTime.Now;
				l = dt.Ticks / 10000; // milliseconds
				if ((l - LastMilliSec) > MilliSec) // Calculates and calls tick
				{
					LastMilliSec = l;
					changed = true;
					// A positive IdxForm sends the callback to that form. If the form is not
					// found, the callback falls back to the entry point.
					if (IdxForm > 0)
						wf = w.GetForm(IdxForm, 0, false);
					w.DTTObj.AddMsg(DebugActive, iGuid,
						DebugTimerTick,
						"ATimer.Tick", "Timer " + Code + " expired");
					if (wf == null)
						w.TimerTickCB(Index);
					else
						wf.TimerTickCB(Index);
				}
			}
			else // interval in seconds, based on the scheduled next tick
			{
				l = DateTime.Now.Ticks / 10000; // milliseconds
				if (l > NextTick) // Calculates and calls tick
				{
					LastTick = l;
					if (NextTick == 0) // if next tick is empty set it to the LastTick
					{
						NextTick = l;
					}
					// Missed periods are skipped rather than replayed. For example, Interval 2,
					// NextTick 10000 and now 15500 advance NextTick through 12000 and 14000 to
					// 16000, with a single callback.
					while (NextTick <= l)
					{
						NextTick += 1000 * Interval; // Next Tick is calculated by the previous Tick
					}
					changed = true;
					if (IdxForm > 0)
						wf = w.GetForm(IdxForm, 0, false);
					if (wf == null)
						w.TimerTickCB(Index);
					else
						wf.TimerTickCB(Index);
				}
			}

			if (changed)
			{
				// When AttTicks starts at 0 or below, the decrement moves it further negative, so
				// this check does not disable the timer.
				AttTicks -= 1;
				if (AttTicks == 0)
					set_bEnabled(false);
			}
		}

		/// <summary>
		/// RD3 change flags and TickEventDef are not copied.
		/// </summary>
		internal void CopyFrom(ATimer src)
		{
			this.IdxForm = src.IdxForm;
			this.Index = src.Index;
			this.Code = src.Code;
			this.iGuid = src.iGuid;
			this.NumTicks = src.NumTicks;
			this.AttTicks = src.AttTicks;
			this.Interval = src.Interval;
			this.MilliSec = src.MilliSec;
			this.LastMilliSec = src.LastMilliSec;
			this.LastTick = src.LastTick;
			this.NextTick = src.NextTick;
			this.InitialEnabled = src.InitialEnabled;
			this.ServerSession = src.ServerSession;
			this.iEnabled = src.iEnabled;
			this.iPermanent = src.iPermanent;
			this.iActive = src.iActive;
		}

		#region "RD3"
		public string GetRD3Ident()
		{
			return GetRD3Name() + ":" + Index;
		}

		private string GetRD3Name()
		{
			return "tim";
		}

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
		/// Fires the callback immediately with no time check. The form is looked up among the live
		/// forms only.
		/// </summary>
		internal void RD3Tick(WebEntryPoint w)
		{
			WebForm wf = null;
			if (!iActive || !iEnabled)
				return;

			if (IdxForm > 0)
				wf = w.GetFormByIndex(IdxForm, w.GetLiveForms());

			if (wf == null)
				w.TimerTickCB(Index);
			else
				wf.TimerTickCB(Index);
		}

		/// <summary>
		/// A full tree emits a "tim" element with all properties. Otherwise a "chg" element is
		/// created only when something changed. Returns the change state from before the flags are
		/// cleared.
		/// </summary>
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
		{
			XMLNode t = null;
			if (fulltree)
				t = pnode.AddNewElement(GetRD3Name());
			if (t == null && RD3Changed)
				t = pnode.AddNewElement("chg");
			if (t != null)
				t.SetAttribute("id", GetRD3Ident());

			bool b = RD3Changed;
			if (fulltree || RD3Changed)
			{
				for (int w = 0; w < RD3PropChg.Length; w++)
				{
					if (RD3PropChg[w] || fulltree)
						SetRD3Property(w, t, fulltree);
				}
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}
			// "tke" is written only when the tick event differs from the default of 7.
			if (fulltree && TickEventDef != TimerEventType)
				t.SetAttribute("tke", TickEventDef.ToString());
			return b;
		}

		/// <summary>
		/// When nodef is true, default values (zero form, zero ticks, disabled) are omitted. The
		/// interval is always written in milliseconds: a non-zero MilliSec wins, otherwise Interval
		/// 3 gives "3000".
		/// </summary>
		public void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{
				case (int)RD3Prop.Form:
					if (IdxForm == 0 && nodef)
						break;
					t.SetAttribute("frm", IdxForm.ToString());
					break;
				case (int)RD3Prop.Ticks:
					if (NumTicks == 0 && nodef)
						break;
					t.SetAttribute("num", NumTicks.ToString());
					break;
				case (int)RD3Prop.Interval:
					if (MilliSec == 0)
						t.SetAttribute("int", (Interval * 1000).ToString());
					else
						t.SetAttribute("int", MilliSec.ToString());
					break;
				case (int)RD3Prop.Enabled:
					if (!bEnabled() && nodef)
						break;
					t.SetAttribute("ena", bEnabled() ? "1" : "0");
					break;
			}
		}
		#endregion
	}
}
