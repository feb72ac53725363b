using System;
using System.Collections.Generic;

namespace Miviro.SiriusConfig.Config
{ // Klasse pro Distinct.
	/// <summary>
	/// Treats events as equal when they share year and month, so Distinct keeps one event per
	/// calendar month.
	/// </summary>
	public class DistinctHistoryEventComparer : IEqualityComparer<HistoryEvent>
	{
		public Boolean Equals(HistoryEvent x, HistoryEvent y)
		{
			// Time of day and day of month are ignored; e.g. 3 March and 28 March count as
			// duplicates.
			if (x.EventTime.Year == y.EventTime.Year)       // více řádků za rok není normální
			{
				if (x.EventTime.Month == y.EventTime.Month) // více řádků za měsíc není normální
				{
					return true;
				}
			}
			return false;
		}
		public Int32 GetHashCode(HistoryEvent obj)
		{
			// Hashes only year and month so that items this comparer treats as equal share a hash
			// code.
			return obj.EventTime.Year.GetHashCode() ^ obj.EventTime.Month.GetHashCode();
		}
	}
}
