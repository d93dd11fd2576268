/*
 * Writes an EventID as its integer ID alone and, when reading, turns that integer back into an
 * EventID through EventIDCache.
 */
using System.IO;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.Serialization
{
	internal class EventIDFormatter : BaseFormatter
	{
		public override void WriteObjectData(object obj, BinaryWriter writer)
		{
			EventID evtID = (EventID)obj;
			writer.Write(evtID.ID);
		}

		public override object ReadObjectData(BinaryReader reader)
		{
			int id = reader.ReadInt32();
			return EventIDCache.GetEventIDByID(id);
		}
	}
}
