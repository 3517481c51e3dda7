namespace C1.Win.InputPanel.Localization
{
	/// <summary>
	/// Texts of designer transactions and editors, tooltips of built-in buttons and formats.
	/// </summary>
	internal static class DesignStrings
	{
		/// <summary>
		/// The texts not tied to one designer. A name ending in X takes one argument, "{0}".
		/// </summary>
		internal static class Misc
		{
			/// <summary>Designer transaction of C1InputPanel.Load; "{0}" is the panel's name.</summary>
			public const string LoadXFromXML = "Load {0} from XML";

			/// <summary>Designer transaction of data binding; "{0}" is the panel's name.</summary>
			public const string PopulateWithComponents = "Populate {0} with components";

			/// <summary>Caption of the editor of a panel's items.</summary>
			public const string PanelCollectionEditor = "Input Panel Items Editor";

			/// <summary>Message for a data source that is neither IList nor IListSource.</summary>
			public const string UnsupportedDataSource = "The data source must be an IList or an IListSource.";

			/// <summary>Message for a count label format without the {0} placeholder.</summary>
			public const string NoArgumentInCountLabel = "The count label format must contain the {0} placeholder.";

			/// <summary>Default count label format of the data navigator; "{0}" is the record count.</summary>
			public const string OfX = "of {0}";

			/// <summary>Today line of the calendar; "{0}" is today's date.</summary>
			public const string TodayX = "Today: {0}";

			/// <summary>Tooltip of the data navigator's MoveFirst button.</summary>
			public const string MoveFirst = "Move first";

			/// <summary>Tooltip of the data navigator's MovePrevious button.</summary>
			public const string MovePrevious = "Move previous";

			/// <summary>Tooltip of the data navigator's MoveNext button.</summary>
			public const string MoveNext = "Move next";

			/// <summary>Tooltip of the data navigator's MoveLast button.</summary>
			public const string MoveLast = "Move last";

			/// <summary>Tooltip of the data navigator's AddNew button.</summary>
			public const string AddNew = "Add new";

			/// <summary>Tooltip of the data navigator's Delete button.</summary>
			public const string Delete = "Delete";

			/// <summary>Tooltip of the data navigator's Edit button.</summary>
			public const string Edit = "Edit";

			/// <summary>Tooltip of the data navigator's Apply button.</summary>
			public const string ApplyChanges = "Apply changes";

			/// <summary>Tooltip of the data navigator's Cancel button.</summary>
			public const string CancelChanges = "Cancel changes";

			/// <summary>Tooltip of the data navigator's Save button.</summary>
			public const string SaveData = "Save data";

			/// <summary>Tooltip of the data navigator's Reload button.</summary>
			public const string ReloadData = "Reload data";

			/// <summary>Tooltip of the calendar's next month button.</summary>
			public const string NextMonth = "Next month";

			/// <summary>Tooltip of the calendar's previous month button.</summary>
			public const string PreviousMonth = "Previous month";

			/// <summary>Tooltip of the calendar's next year button.</summary>
			public const string NextYear = "Next year";

			/// <summary>Tooltip of the calendar's previous year button.</summary>
			public const string PreviousYear = "Previous year";
		}
	}
}
