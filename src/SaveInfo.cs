// Names of the save slots: the autosave slot (index 0) and its item database file.
public static class SaveInfo
{
	public static string DefaultName
	{
		get { return "autosave"; }
	}
}
