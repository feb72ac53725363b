/*
 * Holds one configurable button entry (number, surname, name, priority flag, code and button type)
 * as a bindable object that raises PropertyChanged whenever a setter stores a different value. The
 * setters normalise input: the number is clamped to at least 1, and both name fields are cut to 10
 * characters and passed through Shared.RemoveDiacritics. Instances sort by number, then surname,
 * name and code.
 */
using static Miviro.SiriusConfig.Enums;

using System;
using System.ComponentModel;

namespace Miviro.SiriusConfig.Config
{
	public class ButtonDescription : INotifyPropertyChanged, IComparable
	{
		/// <summary>
		/// Only the parameterless constructor stores this value. It writes the field directly
		/// because the ButtonNumber setter would raise -1 to 1.
		/// </summary>
		public const int UnsetButtonIndex = -1;

		private Int32 buttonNumber;
		private String surname;
		private String name;
		private Boolean priority;
		private UInt16 code;
		private ButtonTypes buttonType;

		public Int32 ButtonNumber
		{
			get => buttonNumber;
			set
			{
				// Example: 0 or -5 is stored as 1, so a number set through the property is always
				// 1 or more.
				if (value < 1) { value = 1; }
				if (buttonNumber != value)
				{
					buttonNumber = value;
					onPropertyChanged(nameof(ButtonNumber));
				}
			}
		}

		/// <summary>
		/// Příjmení.
		/// </summary>
		public String Surname
		{
			get => surname;
			set
			{
				if (surname != value)
				{
					// The change check compares the stored, shortened text with the raw input, so
					// setting the same text longer than 10 characters again still raises
					// PropertyChanged.
					if (value.Length > 10)
					{
						surname = Shared.RemoveDiacritics(value.Substring(0, 10));
					}
					else
					{
						surname = Shared.RemoveDiacritics(value);
					}
					onPropertyChanged(nameof(Surname));
				}
			}
		}

		/// <summary>
		/// Jméno.
		/// </summary>
		public String Name
		{
			get => name;
			set
			{
				if (name != value)
				{
					if (value.Length > 10)
					{
						name = Shared.RemoveDiacritics(value.Substring(0, 10));
					}
					else
					{
						name = Shared.RemoveDiacritics(value);
					}
					onPropertyChanged(nameof(Name));
				}
			}
		}

		/// <summary>
		/// Vyvolávání s přednostním.
		/// </summary>
		public Boolean Priority
		{
			get => priority;
			set
			{
				if (priority != value)
				{
					priority = value;
					onPropertyChanged(nameof(Priority));
				}
			}
		}

		/// <summary>
		/// Kód volaného.
		/// </summary>
		public UInt16 Code
		{
			get => code;
			set
			{
				if (code != value)
				{
					code = value;
					onPropertyChanged(nameof(Code));
				}
			}
		}

		/// <summary>
		/// Typ tlačítka.
		/// </summary>
		public ButtonTypes ButtonType
		{
			get => buttonType;
			set
			{
				if (buttonType != value)
				{
					buttonType = value;
					onPropertyChanged(nameof(ButtonType));
				}
			}
		}

		public ButtonDescription()
		{
			this.buttonNumber = UnsetButtonIndex;
			this.buttonType = ButtonTypes.Tl;
		}

		public ButtonDescription(Int32 buttonNumber, String surname, String name, UInt16 code, ButtonTypes btnType, Boolean priority)
		{
			// Assigning through the setters means clamping and truncation apply to constructor
			// arguments too.
			this.ButtonNumber = buttonNumber;
			this.Surname = surname;
			this.Name = name;
			this.Priority = priority;
			this.Code = code;
			this.ButtonType = btnType;
		}

		private void onPropertyChanged(String propName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Priority and ButtonType take no part in the order. Any object that is not a
		/// ButtonDescription, null included, makes this instance sort first.
		/// </summary>
		public int CompareTo(object obj)
		{
			ButtonDescription otherBtn = obj as ButtonDescription;
			if (otherBtn == null) { return -1; }

			Int32 result = this.ButtonNumber.CompareTo(otherBtn.ButtonNumber);

			if (result == 0) { result = this.Surname.CompareTo(otherBtn.Surname); }
			if (result == 0) { result = this.Name.CompareTo(otherBtn.Name); }
			if (result == 0) { result = this.Code.CompareTo(otherBtn.Code); }
			return result;
		}

	}
}
