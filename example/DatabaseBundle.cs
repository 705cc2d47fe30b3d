// Builds the bundled item database (Data.db) from its SQL source, Assets/StreamingAssets/Data.sql; this stands for Unity's build packing StreamingAssets into the app.
using System.IO;
using Microsoft.Data.Sqlite;

public static class DatabaseBundle
{
	public static void Build(string sqlPath, string dbPath)
	{
		string sql = File.ReadAllText(sqlPath);
		string folder = Path.GetDirectoryName(Path.GetFullPath(dbPath));
		Directory.CreateDirectory(folder);
		if (File.Exists(dbPath))
		{
			File.Delete(dbPath);
		}

		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
		builder.DataSource = dbPath;
		builder.Pooling = false;
		using (SqliteConnection connection = new SqliteConnection(builder.ToString()))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.Transaction = transaction;
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
				transaction.Commit();
			}
		}
	}
}
