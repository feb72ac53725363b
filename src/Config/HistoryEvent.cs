/*
 * Represents one history record (time, pager, source and text) as a bindable object whose setters
 * raise PropertyChanged only when the value changes. Records are ordered newest first.
 */
using System;
using System.ComponentModel;

namespace Miviro.SiriusConfig.Config
{
	public class HistoryEvent : INotifyPropertyChanged, IComparable
	{
		private DateTime eventTime;
		private String eventPager;
		private String eventSource;
		private String eventText;

		public DateTime EventTime
		{
			get => eventTime;
			set
			{
				if (eventTime != value)
				{
					eventTime = value;
					onPropertyChanged(nameof(EventTime));
				}
			}
		}

		public String EventPager
		{
			get => eventPager;
			set
			{
				if (eventPager != value)
				{
					eventPager = value;
					onPropertyChanged(nameof(EventPager));
				}
			}
		}

		public String EventSource
		{
			get => eventSource;
			set
			{
				if (eventSource != value)
				{
					eventSource = value;
					onPropertyChanged(nameof(EventSource));
				}
			}
		}

		public String EventText
		{
			get => eventText;
			set
			{
				if (eventText != value)
				{
					eventText = value;
					onPropertyChanged(nameof(EventText));
				}
			}
		}

		/// <summary>
		/// Goes through the setters, so the same change checks run, though nothing can be
		/// subscribed yet.
		/// </summary>
		public HistoryEvent(DateTime eventTime, String pager, String source, String eventText)
		{
			this.EventTime = eventTime;
			this.EventPager = pager;
			this.EventSource = source;
			this.EventText = eventText;
		}

		private void onPropertyChanged(String propName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Metoda pro porovnání řádků s událostmi. Jedinečný klíč je datum + čas události a id pageru.
		/// </summary>
		public Int32 CompareTo(object obj)
		{
			HistoryEvent otherEvent = obj as HistoryEvent;
			// An object that is not a HistoryEvent, null included, makes this record sort before
			// it.
			if (otherEvent == null) { return -1; }

			// Nejprve porovnej datum a čas:
			Int32 result = this.EventTime.CompareTo(otherEvent.EventTime) * -1; // Datum a čas v obráceném pořadí (-1).
			// dle ID pageru:
			if (result == 0) { result = this.EventPager.CompareTo(otherEvent.EventPager); }
			// Nakonec dle zdroje události a textu události:
			if (result == 0) { result = this.EventSource.CompareTo(otherEvent.EventSource); }
			// The time result is negated, so an event at 10:00 compared with one at 09:00 yields a
			// negative value and sorts first. Pager, source and text only break ties, and a result
			// of zero means all four fields compare equal.
			if (result == 0) { result = this.EventText.CompareTo(otherEvent.EventText); }
			return result;
		}

	}
}
