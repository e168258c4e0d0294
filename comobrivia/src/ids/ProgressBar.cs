/*
 * Tracks the progress of a long task in one of two modes, chosen on each call by the session type.
 * In server sessions the counters stay in memory under a lock, and GetProgress can set an abort
 * flag that the next TrackPhase reports by returning false. Otherwise StartPhase writes the
 * counters to an XML file in the temp folder and TrackPhase rewrites them there. When a sibling
 * file ending in ".kill" exists, TrackPhase deletes both files and returns false, so StartPhase
 * must run first for the file to exist.
 */
using System;
using System.IO;

namespace com.obrivia.ids
{
	public class ProgressBar
	{
		/// <summary>
		/// StartPhase skips a zero Total, so the divisor in GetProgress stays at 1 or at the last
		/// total that was set.
		/// </summary>
		private int m_Total = 1;
		private int m_Present;
		private string m_Message = "";
		public string FileName;
		private WebEntryPoint MainFrm;
		private Boolean Abortable = false;
		private Boolean Aborted = false;

		public ProgressBar(WebEntryPoint w)
		{
			MainFrm = w;
			FileName = "PRG"+(Glb.Random.NextDouble()*2147483647).ToString()+".xml";
			MainFrm.TempFiles.Add(w.TempPath()+Path.DirectorySeparatorChar+FileName);
		}
		
		public void StartPhase(int Total, String Msg, Boolean CanAbort)
		{
			if ( MainFrm.IsServerSession() )
				lock (this)
				{
					if ( Total != 0 )
						m_Total = Total;
					m_Present = 0;
					Abortable = CanAbort;
					Aborted = false;
				}
			else
			{
				//***************************
				//client side
				//***************************
				if ( Total != 0 )
					m_Total = Total;
				m_Present = 0;
				m_Message = Msg;
				XMLDoc root = new XMLDoc();
				XMLNode prg = root.AddNewElement("ROOT");
				prg.AddTextNode("PRESENT",m_Present.ToString());
				prg.AddTextNode("TOTAL",m_Total.ToString());
				// The abort option is stored as "-1" for true and "0" for false.
				prg.AddTextNode("CANABORT",(CanAbort?"-1":"0"));
				prg.AddTextNode("MESSAGE",m_Message);
				root.Save(MainFrm.TempPath()+Path.DirectorySeparatorChar+FileName);
			}
		}
		public Boolean TrackPhase(int Present, int Total)
		{
			if ( MainFrm.IsServerSession() )	
				lock (this)
				{
					// A Present of -1 adds one and a Total of -1 keeps the current total; for
					// example, Present 12 with Total 10 stores 10.
					if ( Present == -1 )
						m_Present ++;
					else
						m_Present = Present;
					if ( Total != -1 )
						m_Total = Total;
			
					if ( m_Present > m_Total)
						m_Present = m_Total;

					return !Aborted;
				}
			else
			{
				//***************************
				//client side
				//***************************

				if ( Present == -1 )
					m_Present ++;
				else
					m_Present = Present;
				if ( Total != -1 )
					m_Total = Total;
			
				if ( m_Present > m_Total)
					m_Present = m_Total;

				try
				{
					if ( File.Exists(MainFrm.TempPath()+Path.DirectorySeparatorChar+FileName+".kill"))
					{
						try {File.Delete(MainFrm.TempPath()+Path.DirectorySeparatorChar+FileName+".kill");}
						catch (Exception e){}
						try {File.Delete(MainFrm.TempPath()+Path.DirectorySeparatorChar+FileName);}
						catch (Exception e){}
						return false;
					}

					XMLDoc root = new XMLDoc();
					root.Load(MainFrm.TempPath()+Path.DirectorySeparatorChar+FileName);
					if ( root.HasNextNode() )
					{
						root.GetNextNode();
						// The second node read is treated as ROOT, and only the values of its
						// PRESENT and TOTAL children are rewritten.
						XMLNode prg = root.GetNextNode();
						while (prg.HasNextNode())
						{
							XMLNode x = prg.GetNextNode();
							switch (x.Name())
							{
								case "PRESENT": x.GetNextNode().set_Value(m_Present.ToString()); break;
								case "TOTAL": x.GetNextNode().set_Value(m_Total.ToString()); break;
							}
						}
						root.Save(MainFrm.TempPath()+Path.DirectorySeparatorChar+FileName);
						return true;
					}
					return false;
				}
				catch (Exception e)
				{
				}
				return false;
			}
		}
		public float GetProgress(Boolean Abort)
		{
			lock(this)
			{
				if ( Abort && Abortable )
					Aborted = true;
				// For example, a Present of 3 with a Total of 4 returns 0.75.
				return (float)m_Present / (float)m_Total;
			}
		}
	}
}
