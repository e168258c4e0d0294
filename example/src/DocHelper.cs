using System;
using System.Collections;
using com.obrivia;
using com.obrivia.doc;
using com.obrivia.ids;

namespace example
{
	/// <summary>
	/// The example's document helper (App.DocHelper, set in InitDocuments): the locks of the
	/// documents read from the database whose class has the locking service (Order). Each lock is
	/// kept, by the document's DNA, with the user of the session that took it (a SYNC request names
	/// its user, and its session ends with the request): another user is refused it until the
	/// holder releases it (a panel after its save, a SYNC release, the runtime's release of the
	/// pending locks).
	/// </summary>
	[Serializable]
	public class ExampleDocHelper : IDDocHelper
	{
		private static readonly Hashtable Locks = new Hashtable();

		public override void GetLock(IDDocument d, IDVariant UserInfo, IDVariant LockInfo, IDVariant Result)
		{
			string dna = d.GetDNA().stringValue(), owner = ((WebEntryPoint)d.GetMainFrm()).UserName().stringValue();
			lock (Locks)
			{
				if (d.Loaded() && (Locks[dna] == null || owner.Equals(Locks[dna])))
				{
					Locks[dna] = owner;
					return;
				}
				LockInfo.set(new IDVariant(d.GetName(1).Trim() + (d.Loaded() ? " is locked by " + Locks[dna] : " is not in the database")));
			}
			Result.set(IDVariant.FALSE);
		}

		public override void ReleaseLock(IDDocument d)
		{
			string dna = d.GetDNA().stringValue();
			lock (Locks)
			{
				if (((WebEntryPoint)d.GetMainFrm()).UserName().stringValue().Equals(Locks[dna]))
					Locks.Remove(dna);
			}
		}
	}
}
