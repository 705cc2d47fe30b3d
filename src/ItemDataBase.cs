/*
 * Prepares SQLite files at startup: a reference copy data.db in the data folder and one save
 * database per slot in the autosave folder. Start runs WriteDatabase for slot indices 0 through
 * saveCount one after another, then restores the original save index and sets Ready. Each pass
 * loads the bundled Data.db; pass 0 compares its hash with data.db, and every pass uses that
 * result to refresh or create its own save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ItemDatabase : Singleton<ItemDatabase>
{
	public const string saveFolder = "autosave";
	public const string dataFolder = "data";
	public const string dataName = "data";
	public const string defaultSaveName = "autoSave";

	/// <summary>
	/// Highest slot index; the loop in Start is inclusive, so a value of 3 makes four passes.
	/// </summary>
	private static int saveCount = 3;

	// Whether the bundle differs from data.db, decided in the slot-0 pass (which replaces data.db) for every slot.
	private bool bundleChanged;

	public string ConnectionString {
		get {
			// An empty or null save name falls back to autoSave, giving autosave/autoSave.db under
			// the persistent data path.
			string dbName = string.IsNullOrEmpty( ApplicationManager.SaveName )
							? defaultSaveName
							: ApplicationManager.SaveName;

			var dbPath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder + Path.AltDirectorySeparatorChar + dbName + ".db";
			return "URI=file:" + dbPath;
		}
	}

	public string DefaultConnectionString {
		get { return "URI=file:" + Application.persistentDataPath + Path.AltDirectorySeparatorChar + dataFolder + Path.AltDirectorySeparatorChar + "data.db"; }
	}

	public bool Ready { get; private set; }

	bool SameDbFile( string pathFrom, string pathTo )
	{
		var md5from = GetMD5( pathFrom );
		var md5to = GetMD5( pathTo );
		if ( string.IsNullOrEmpty( md5from ) || string.IsNullOrEmpty( md5to ) ) {
			return false;
		}
		return md5from.Equals( md5to, StringComparison.Ordinal );
	}

	private string GetMD5( string path )
	{
		using ( MD5 md5 = MD5.Create() ) {
			try {
				using ( FileStream file = File.OpenRead( path ) ) {
					// Hash bytes become a string only so two hashes can be compared; read errors
					// are logged and give null.
					return Encoding.Default.GetString( md5.ComputeHash( file ) );
				}
			} catch ( Exception e ) {
				Debug.LogWarning( e );
				return null;
			}
		}
	}

	private string GetMD5( byte[] file )
	{
		using ( MD5 md5 = MD5.Create() ) {
			return Encoding.Default.GetString( md5.ComputeHash( file ) );
		}
	}

	public static string DefaultDBPath {
		// Points inside the application package, so WriteDatabase reads it through WWW rather than
		// File.
		get { return "jar:file://" + Application.dataPath + "!/assets/Data.db"; }
	}

	private IEnumerator Start()
	{
		Ready = false;

		var initialIndex = ApplicationManager.CurrentSaveIndex;

		for ( var index = 0; index <= saveCount; index++ ) {
			// Passes run in sequence because each one changes the global CurrentSaveIndex.
			yield return StartCoroutine( WriteDatabase( index ) );
		}

		ApplicationManager.CurrentSaveIndex = initialIndex;

		Ready = true;
	}

	private static string AutosaveDatabasePath {
		get { return Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder + Path.AltDirectorySeparatorChar + SaveInfo.DefaultName + ".db"; }
	}

	public static void ClearAutosave()
	{
		if ( File.Exists( AutosaveDatabasePath ) ) {
			File.Delete( AutosaveDatabasePath );
		}
	}

	private IEnumerator WriteDatabase( int index )
	{
		// Set before SaveName is read, so the save name and ConnectionString in this pass are read
		// under this index.
		ApplicationManager.CurrentSaveIndex = index;

		string dbName = string.IsNullOrEmpty( ApplicationManager.SaveName )
						? defaultSaveName
						: ApplicationManager.SaveName;

		var dataPath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + dataFolder + Path.AltDirectorySeparatorChar + dataName + ".db";
		var savePath = Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder + Path.AltDirectorySeparatorChar + dbName + ".db";

		var defaultPath = DefaultDBPath;

		WWW www = new WWW( defaultPath );
		yield return www;

		if ( string.IsNullOrEmpty( www.error ) ) {
			if ( File.Exists( dataPath ) ) {
				// A null hash for data.db makes Equals false, so the bundle then counts as
				// changed.
				if ( index == 0 ) {
					var dbhash = GetMD5( www.bytes );
					var dataHash = GetMD5( dataPath );
					bundleChanged = !dbhash.Equals( dataHash );
				}
				if ( bundleChanged ) {
					File.Delete( dataPath );
					File.WriteAllBytes( dataPath, www.bytes );
					// An existing save is kept and passed to SQLite.Instance.UpdateSave; a missing
					// one is created from the bundle and passed to ClearSavedData.
					if ( File.Exists( savePath ) ) {
						SQLite.Instance.UpdateSave();
					} else {
						Directory.CreateDirectory( Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder );
						File.WriteAllBytes( savePath, www.bytes );
						SQLite.Instance.ClearSavedData( ConnectionString );
					}
				} else {
					if ( !File.Exists( savePath ) ) {
						Directory.CreateDirectory( Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder );
						File.WriteAllBytes( savePath, www.bytes );
						SQLite.Instance.ClearSavedData( ConnectionString );
					}
				}

			} else {
				// No data.db yet: write it, then replace this slot's save with a fresh copy of the
				// bundle.
				Directory.CreateDirectory( Application.persistentDataPath + Path.AltDirectorySeparatorChar + dataFolder );
				File.WriteAllBytes( dataPath, www.bytes );

				Directory.CreateDirectory( Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder );
				if ( File.Exists( savePath ) ) {
					File.Delete( savePath );
				}
				File.WriteAllBytes( savePath, www.bytes );

				SQLite.Instance.ClearSavedData( ConnectionString );
			}
		} else {
			// If the bundle cannot be loaded, no file is touched for this slot.
			Debug.LogError( www.error );
		}
		www.Dispose();

		// Lets the current frame end before the next pass starts.
		yield return new WaitForEndOfFrame();
	}
}
