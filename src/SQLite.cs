/*
 * Stores the game's items in SQLite. Each item type has its own table, boxes keep a JSON array of
 * {Id, Table} references in SceneData, and dropped items keep one such reference plus a transform
 * in PickUpData. Each public method opens its own connection, and most choose between the save
 * database and the default database through ItemDatabase, reusing one command for all their
 * statements. Rows become objects through the ItemFactory subclasses, which are looked up in
 * itemFactory by table name and read columns by fixed position. Weapons are inserted together with
 * a separate AmmoItem row linked by AmmoId, so inserts, reads and deletes handle that ammo row
 * alongside the weapon.
 */
using System;
using System.Text;
using System.Data;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SQLite
{
	/// <summary>
	/// Shared instance returned by Instance. The class has no instance fields, so every caller gets
	/// the same behavior.
	/// </summary>
	private static readonly SQLite instance = new SQLite();

	/// <summary>
	/// Maps a table name to the factory that builds objects from that table's rows. Keys come from
	/// typeof(...).Name, so AmmoItem's key is the string "AmmoItem". That matches the names in the
	/// table arrays below and the Table values written from item.GetType().Name when saving. A new
	/// item type needs both a table of that name and an entry here, or reads log an unknown type.
	/// </summary>
	public static Dictionary<string, ItemFactory> itemFactory = new Dictionary<string, ItemFactory>()
	{
		{typeof(AmmoItem).Name, new MakeAmmo()},
		{typeof(AntiradinItem).Name, new MakeAntiradin()},
		{typeof(ArmorItem).Name, new MakeArmor()},
		{typeof(EnergyItem).Name, new MakeEnergy()},
		{typeof(FoodItem).Name, new MakeFood()},
		{typeof(GarbageItem).Name, new MakeGarbage()},
		{typeof(AquaItem).Name, new MakeAqua()},
		{typeof(WeaponItem).Name, new MakeWeapon()},
		{typeof(DrugItem).Name, new MakeDrug()},
		{typeof(BatteryItem).Name, new MakeBattery()},
		{typeof(SpecialItem).Name, new SpecialItemFactory()}
	};

	public static SQLite Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Reads every row of every item table into objects, from the default database when
	/// defaultValues is true and from the save database otherwise. Weapon rows come joined to their
	/// ammo row, so a weapon whose AmmoId matches no AmmoItem row is not returned. A table that
	/// throws SqliteException is logged and skipped while the rest still load, and the list is
	/// returned even when it is empty.
	/// </summary>
	public List<BaseItem> GetAllItems(bool defaultValues = false)
	{
		List<BaseItem> allItems = new List<BaseItem>();
		// The order here is the order items appear in the result. Each name is both a table name
		// and an itemFactory key.
		string[] itemTypes = { "WeaponItem", "AmmoItem", "AntiradinItem", "AquaItem", "ArmorItem", "BatteryItem", "DrugItem", "EnergyItem", "FoodItem", "GarbageItem", "SpecialItem" };
		using (SqliteConnection connection = new SqliteConnection(defaultValues ? ItemDatabase.Instance.DefaultConnectionString : ItemDatabase.Instance.ConnectionString))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					for (int i = 0; i < itemTypes.Length; i++)
					{
						// For WeaponItem this is a join, so each row holds the weapon columns
						// followed by the ammo columns, which is the layout MakeWeapon reads.
						command.CommandText = Cmd.GetAllFromTable(itemTypes[i]);
						SqliteDataReader reader = null;
						try
						{
							reader = command.ExecuteReader();
							if (reader.HasRows)
							{
								ItemFactory factory = null;
								while (reader.Read())
								{
									// Every row of one table uses the same factory. A missing key
									// is logged once per row, and that row is left out.
									if (itemFactory.TryGetValue(itemTypes[i], out factory))
									{
										allItems.Add(factory.MakeItem(reader, itemTypes[i]));
									}
									else
									{
										UnityEngine.Debug.LogError("Unknown type: " + itemTypes[i]);
									}
								}
							}
							reader.Close();
						}
						catch (SqliteException e)
						{
							UnityEngine.Debug.LogError(e);
						}
						finally
						{
							// Closes a reader left open by an exception, so the shared command can
							// run the next table's query.
							if (reader != null && !reader.IsClosed)
								reader.Close();
						}
					}
				}
			}
			connection.Close();
		}
		return allItems;
	}

	/// <summary>
	/// Deletes everything saved for a scene's dropped items in the save database: first the item
	/// rows the PickUpData references point to, then all PickUpData rows for the scene. References
	/// with an Id that is not positive, such as the placeholder from SaveEmptyPickUp, delete no
	/// item row, but their PickUpData row is removed with the rest. All statements run in one
	/// transaction that is committed at the end.
	/// </summary>
	public void RemovePickUp(string sceneName)
	{
		List<Item> items = new List<Item>();
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.CommandText = "SELECT Item FROM PickUpData WHERE SceneName = @SceneName";
					command.Parameters.Add(new SqliteParameter("@SceneName", sceneName));
					SqliteDataReader reader = null;
					try
					{
						reader = command.ExecuteReader();
						if (reader.HasRows)
						{
							while (reader.Read())
							{
								// Column 0 holds one Item as JSON, e.g.
								// {"Id":12,"Table":"FoodItem"}. Json.NET builds it through the
								// Item(int id, string table) constructor, because the properties
								// have private setters.
								Item item = JsonConvert.DeserializeObject<Item>(reader.GetString(0));
								if (item != null)
								{
									items.Add(item);
								}
							}
						}
						// The reader is closed before the same command is given the delete
						// statements below.
						reader.Close();
						if (items.Count > 0)
						{
							foreach (Item item in items)
							{
								// Only positive ids name a real item row. A placeholder with Id -1
								// is skipped here but still counts toward items.Count, so the
								// PickUpData delete below runs for it.
								if (item.Id > 0)
								{
									// A weapon's ammo sits in its own AmmoItem row. Its id is read
									// through WeaponItem.AmmoId while the weapon row still exists,
									// and that ammo row is deleted before the weapon row.
									if (item.Table.Equals("WeaponItem"))
									{
										command.CommandText = Cmd.GetWeaponAmmoId(item.Id);
										int ammoId = Convert.ToInt32(command.ExecuteScalar());
										command.CommandText = Cmd.DeleteItem("AmmoItem", ammoId);
										command.ExecuteNonQuery();
									}
									command.CommandText = Cmd.DeleteItem(item.Table, item.Id);
									command.ExecuteNonQuery();
								}
							}
							// DeletePickUp uses the @SceneName parameter added earlier, which is
							// still on the command, so only this scene's rows are removed.
							command.CommandText = Cmd.DeletePickUp;
							command.ExecuteNonQuery();
						}
					}
					catch (SqliteException e)
					{
						UnityEngine.Debug.LogError(e);
					}
					finally
					{
						if (reader != null && !reader.IsClosed)
							reader.Close();
					}
				}
				// Commit makes the item deletes and the PickUpData delete take effect together.
				transaction.Commit();
			}
			connection.Close();
		}
	}

	/// <summary>
	/// Writes each dropped item into the table named by its runtime type and adds a PickUpData row
	/// with its position, rotation and an {Id, Table} reference to the new row. It only inserts, so
	/// rows already stored for the scene stay. A SqliteException on one item is logged and the loop
	/// continues with the next. The transaction is committed after the loop, so items saved before
	/// and after a failure are kept.
	/// </summary>
	public void SavePickUp(IList<PickUpItem> pickUp, string sceneName)
	{
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					for (int i = 0; i < pickUp.Count; i++)
					{
						// Drops the previous item's parameters so they are not bound into this
						// item's statements.
						command.Parameters.Clear();
						int itemId = -1;
						// The runtime type name doubles as table name, e.g. a FoodItem instance is
						// inserted into the FoodItem table and referenced as "FoodItem".
						string itemType = pickUp[i].Item.GetType().Name;
						WeaponItem weapon = pickUp[i].Item as WeaponItem;
						if (weapon != null)
						{
							try
							{
								// The ammo row is inserted first so that its new row id, read back
								// with last_insert_rowid, can be bound as AmmoId on the weapon
								// insert.
								command.CommandText = Cmd.InsertItem(typeof(AmmoItem).Name, weapon.Ammo);
								command.Parameters.AddRange(weapon.Ammo.GetParameters());
								command.ExecuteNonQuery();
								command.CommandText = Cmd.LastInsertRowId;
								itemId = Convert.ToInt32(command.ExecuteScalar());
								command.Parameters.Clear();

								// The weapon's own parameters are added together with AmmoId,
								// which holds the ammo row id obtained just above.
								command.CommandText = Cmd.InsertItem(itemType, weapon);
								command.Parameters.AddRange(weapon.GetParameters());
								command.Parameters.Add(new SqliteParameter("AmmoId", itemId));
								command.ExecuteNonQuery();
								command.CommandText = Cmd.LastInsertRowId;
								// itemId now holds the weapon row id, which is what the pick-up
								// reference stores. The ammo is reached later through the weapon's
								// AmmoId.
								itemId = Convert.ToInt32(command.ExecuteScalar());
								command.Parameters.Clear();

								command.CommandText = Cmd.SavePickUp;
								command.Parameters.Add(new SqliteParameter("@Id", null));
								// Position comes from the pick-up's transform in x, y, z order,
								// matching the column order in Cmd.SavePickUp.
								command.Parameters.Add(new SqliteParameter("@PositionX", pickUp[i].transform.position.x));
								command.Parameters.Add(new SqliteParameter("@PositionY", pickUp[i].transform.position.y));
								command.Parameters.Add(new SqliteParameter("@PositionZ", pickUp[i].transform.position.z));
								// Rotation is stored as the four quaternion components x, y, z and
								// w.
								command.Parameters.Add(new SqliteParameter("@RotationX", pickUp[i].transform.rotation.x));
								command.Parameters.Add(new SqliteParameter("@RotationY", pickUp[i].transform.rotation.y));
								command.Parameters.Add(new SqliteParameter("@RotationZ", pickUp[i].transform.rotation.z));
								command.Parameters.Add(new SqliteParameter("@RotationW", pickUp[i].transform.rotation.w));
								// The reference is serialized on its own, e.g.
								// {"Id":31,"Table":"WeaponItem"}. GetPickUp later reads it from
								// column 8.
								string itemJson = JsonConvert.SerializeObject(new Item(itemId, itemType));
								command.Parameters.Add(new SqliteParameter("@Item", itemJson));
								command.Parameters.Add(new SqliteParameter("@SceneName", sceneName));
								command.ExecuteNonQuery();
							}
							catch (SqliteException e)
							{
								UnityEngine.Debug.LogError(e);
							}
						}
						else
						{
							// For non-weapon items, one insert carries all values, and the
							// parameters come from the item itself.
							command.CommandText = Cmd.InsertItem(itemType, pickUp[i].Item);
							command.Parameters.AddRange(pickUp[i].Item.GetParameters());
							try
							{
								command.ExecuteNonQuery();
								command.CommandText = Cmd.LastInsertRowId;
								itemId = Convert.ToInt32(command.ExecuteScalar());
								// last_insert_rowid gives 0 if no row was inserted on this
								// connection, and an id that is not positive gets no pick-up row.
								if (itemId > 0)
								{
									command.CommandText = Cmd.SavePickUp;
									command.Parameters.Clear();
									command.Parameters.Add(new SqliteParameter("@Id", null));
									command.Parameters.Add(new SqliteParameter("@PositionX", pickUp[i].transform.position.x));
									command.Parameters.Add(new SqliteParameter("@PositionY", pickUp[i].transform.position.y));
									command.Parameters.Add(new SqliteParameter("@PositionZ", pickUp[i].transform.position.z));
									command.Parameters.Add(new SqliteParameter("@RotationX", pickUp[i].transform.rotation.x));
									command.Parameters.Add(new SqliteParameter("@RotationY", pickUp[i].transform.rotation.y));
									command.Parameters.Add(new SqliteParameter("@RotationZ", pickUp[i].transform.rotation.z));
									command.Parameters.Add(new SqliteParameter("@RotationW", pickUp[i].transform.rotation.w));
									string itemJson = JsonConvert.SerializeObject(new Item(itemId, itemType));
									command.Parameters.Add(new SqliteParameter("@Item", itemJson));
									command.Parameters.Add(new SqliteParameter("@SceneName", sceneName));
									command.ExecuteNonQuery();
								}
							}
							catch (SqliteException e)
							{
								UnityEngine.Debug.LogError(e);
							}
						}
					}
				}
				transaction.Commit();
			}
			connection.Close();
		}
	}

	/// <summary>
	/// Writes one placeholder PickUpData row for a scene, with a zeroed transform and an Item
	/// reference of Id -1 and Table "None". Its presence makes the EXISTS check in GetPickUp
	/// succeed, so a scene saved with no dropped items loads as empty from the save database
	/// instead of falling back to the default pick-ups. GetPickUp skips the placeholder as an item
	/// because its Id is not positive.
	/// </summary>
	public void SaveEmptyPickUp(string sceneName)
	{
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
		{
			try
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(Cmd.SavePickUp, connection))
				{
					int zero = 0;
					command.Parameters.Add(new SqliteParameter("@Id", null));
					command.Parameters.Add(new SqliteParameter("@PositionX", zero));
					command.Parameters.Add(new SqliteParameter("@PositionY", zero));
					command.Parameters.Add(new SqliteParameter("@PositionZ", zero));
					command.Parameters.Add(new SqliteParameter("@RotationX", zero));
					command.Parameters.Add(new SqliteParameter("@RotationY", zero));
					command.Parameters.Add(new SqliteParameter("@RotationZ", zero));
					command.Parameters.Add(new SqliteParameter("@RotationW", zero));
					// -1 keeps the placeholder out of every positive-Id check in GetPickUp and
					// RemovePickUp.
					string itemJson = JsonConvert.SerializeObject(new Item(-1, "None"));
					command.Parameters.Add(new SqliteParameter("@Item", itemJson));
					command.Parameters.Add(new SqliteParameter("@SceneName", sceneName));
					try
					{
						command.ExecuteNonQuery();
					}
					catch (SqliteException e)
					{
						UnityEngine.Debug.LogError(e);
					}
				}
			}
			finally
			{
				// Close runs in finally, so the connection is closed even when opening or the
				// command setup throws.
				connection.Close();
			}
		}
	}

	/// <summary>
	/// Returns the dropped items for a scene. It first asks the save database whether any
	/// PickUpData row exists for the scene. If one does, it reads from there, and if not, from the
	/// default database, so a scene that was never saved shows its starting pick-ups. Item rows are
	/// resolved on the same connection, so references are looked up in the database the pick-up row
	/// came from.
	/// </summary>
	public List<PickUpItemData> GetPickUp(string sceneName)
	{
		List<PickUpItemData> pickUpList = new List<PickUpItemData>();
		bool isSceneExists = false;
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT EXISTS(SELECT * FROM PickUpData WHERE PickUpData.SceneName = @SceneName)";
				command.Parameters.Add(new SqliteParameter("@SceneName", sceneName));
				// EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true.
				isSceneExists = Convert.ToBoolean(command.ExecuteScalar());
			}
			connection.Close();
		}

		// Example: a scene saved only with the SaveEmptyPickUp placeholder still picks the save
		// database here and ends up with an empty list.
		string connectionString = isSceneExists
			? ItemDatabase.Instance.ConnectionString
			: ItemDatabase.Instance.DefaultConnectionString;
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT * FROM PickUpData WHERE SceneName = @SceneName";
				command.Parameters.Add(new SqliteParameter("@SceneName", sceneName));
				SqliteDataReader reader = null;
				try
				{
					reader = command.ExecuteReader();
					while (reader.Read())
					{
						// Column 8 is the Item JSON, matching the position of @Item in
						// Cmd.SavePickUp. Columns 1 to 7 are position x, y, z and rotation x, y,
						// z, w in that order.
						Item jsonItem = JsonConvert.DeserializeObject<Item>(reader.GetString(8));
						// References whose Id is not positive, such as the placeholder, are
						// skipped, so a scene holding only that row yields an empty list.
						if (jsonItem != null && jsonItem.Id > 0)
						{
							BaseItem item = GetItem(connection, jsonItem);
							// A reference to a row that is not found makes GetItem return null,
							// and that pick-up is left out of the list.
							if (item != null)
							{
								pickUpList.Add(new PickUpItemData(reader.GetInt32(0),
								                                  reader.GetFloat(1),
								                                  reader.GetFloat(2),
								                                  reader.GetFloat(3),
								                                  reader.GetFloat(4),
								                                  reader.GetFloat(5),
								                                  reader.GetFloat(6),
								                                  reader.GetFloat(7),
								                                  item));
							}
						}
					}
					reader.Close();
				}
				catch (SqliteException e)
				{
					UnityEngine.Debug.LogError(e);
				}
				finally
				{
					if (reader != null && !reader.IsClosed)
						reader.Close();
				}
			}
			connection.Close();
		}
		return pickUpList;
	}

	/// <summary>
	/// Builds one item from the row an Item reference points to, on a connection the caller has
	/// already opened. Weapons are read joined to their ammo row, so MakeWeapon finds the ammo
	/// columns after the weapon columns. It returns null when no row matches or after a logged
	/// SqliteException. If several rows match, the item built from the last one is returned.
	/// </summary>
	BaseItem GetItem(SqliteConnection connection, Item item)
	{
		BaseItem resultItem = null;
		SqliteCommand command = connection.CreateCommand();
		SqliteDataReader reader = null;
		if (item.Table.Equals("WeaponItem"))
		{
			// The table name and the id are formatted straight into the text. Table becomes both
			// the FROM table and the qualifier of Id and AmmoId.
			command.CommandText = string.Format("SELECT * FROM {0}, AmmoItem WHERE {0}.Id = {1} AND AmmoItem.Id = {0}.AmmoId", item.Table, item.Id);
		}
		else
		{
			command.CommandText = string.Format("SELECT * FROM {0} WHERE Id = {1}", item.Table, item.Id);
		}
		try
		{
			reader = command.ExecuteReader();
			while (reader.Read())
			{
				ItemFactory factory = null;
				// An unknown table is logged and leaves resultItem null, so the caller drops the
				// reference.
				if (itemFactory.TryGetValue(item.Table, out factory))
				{
					resultItem = factory.MakeItem(reader, item.Table);
				}
				else
				{
					UnityEngine.Debug.LogError("Unknown table: " + item.Table);
				}
			}
			reader.Close();
		}
		catch (SqliteException e)
		{
			UnityEngine.Debug.LogError(e);
		}
		finally
		{
			if (command != null)
				command.Dispose();
			if (reader != null && !reader.IsClosed)
				reader.Close();
		}
		return resultItem;
	}

	/// <summary>
	/// Rewrites the saved contents of each box. For each holder with an Id, it deletes the item
	/// rows that the box's stored references point to and inserts the holder's current items as new
	/// rows. The new references are stored as a JSON array in the box's SceneData row, which is
	/// updated or inserted if missing. An empty box is stored with an empty string rather than no
	/// row. Any SqliteException returns before Commit, so nothing from the call is committed.
	/// </summary>
	public void UpdateBoxItems(IList<ItemHolder> holders)
	{
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					try
					{
						for (int i = 0; i < holders.Count; i++)
						{
							// Holders without an Id are skipped, and whatever is saved for them
							// stays as it is.
							if (holders[i].Id == null) continue;
							int id = holders[i].Id.Id;
							command.Parameters.Clear();

							// The box's previous references are read first so their rows can be
							// deleted. The replacements get fresh ids, so the old rows would
							// otherwise stay in the item tables.
							command.CommandText = string.Format("SELECT Item FROM SceneData WHERE SceneData.BoxId = {0}", id);
							// Convert.ToString turns a missing row or a null value into an empty
							// string, and the delete step is then skipped.
							string getItemJsonResult = Convert.ToString(command.ExecuteScalar());
							if (!string.IsNullOrEmpty(getItemJsonResult))
							{
								Item[] itemResult = JsonConvert.DeserializeObject<Item[]>(getItemJsonResult);
								if (itemResult != null)
								{
									foreach (Item item in itemResult)
									{
										// As in RemovePickUp, a weapon's ammo row is found through
										// AmmoId and deleted before the weapon row itself.
										if (item.Table.Equals("WeaponItem"))
										{
											command.CommandText = Cmd.GetWeaponAmmoId(item.Id);
											int ammoId = Convert.ToInt32(command.ExecuteScalar());
											command.CommandText = Cmd.DeleteItem("AmmoItem", ammoId);
											command.ExecuteNonQuery();
										}
										command.CommandText = Cmd.DeleteItem(item.Table, item.Id);
										command.ExecuteNonQuery();
									}
								}
							}
							if (holders[i].Items.Count > 0)
							{
								List<Item> itemList = new List<Item>();
								string itemType = string.Empty;
								WeaponItem weapon = null;
								foreach (var item in holders[i].Items)
								{
									itemType = item.GetType().Name;
									weapon = item as WeaponItem;
									if (weapon != null)
									{
										// The ammo row is inserted first so its row id can be
										// bound as AmmoId on the weapon insert that follows.
										command.CommandText = Cmd.InsertItem("AmmoItem", weapon.Ammo);
										command.Parameters.AddRange(weapon.Ammo.GetParameters());
										command.ExecuteNonQuery();
										command.CommandText = Cmd.LastInsertRowId;
										int itemId = Convert.ToInt32(command.ExecuteScalar());
										command.Parameters.Clear();

										command.CommandText = Cmd.InsertItem(itemType, weapon);
										command.Parameters.AddRange(weapon.GetParameters());
										command.Parameters.Add(new SqliteParameter("AmmoId", itemId));
										command.ExecuteNonQuery();
										command.CommandText = Cmd.LastInsertRowId;
										itemId = Convert.ToInt32(command.ExecuteScalar());
										// The reference points to the weapon row only. Its ammo is
										// reached through AmmoId when the box is read back.
										itemList.Add(new Item(itemId, itemType));
									}
									else
									{
										command.CommandText = Cmd.InsertItem(itemType, item);
										command.Parameters.AddRange(item.GetParameters());
										command.ExecuteNonQuery();
										command.CommandText = Cmd.LastInsertRowId;
										int itemId = Convert.ToInt32(command.ExecuteScalar());
										itemList.Add(new Item(itemId, itemType));
									}
									// Clears the parameters after each item so the next item's
									// insert starts with only its own values.
									command.Parameters.Clear();
								}

								command.Parameters.Clear();
								// Counting the box's rows decides between UPDATE and INSERT, so
								// this method never adds a second row for a box that already has
								// one.
								command.CommandText = string.Format("SELECT COUNT(*) FROM SceneData WHERE SceneData.BoxId = {0}", id);
								int count = Convert.ToInt32(command.ExecuteScalar());
								if (count > 0)
								{
									command.CommandText = string.Format("UPDATE SceneData SET Item = @Item WHERE SceneData.BoxId = {0}", id);
									// The list is stored as a JSON array, e.g.
									// [{"Id":4,"Table":"FoodItem"},{"Id":9,"Table":"WeaponItem"}].
									command.Parameters.Add(new SqliteParameter("@Item", JsonConvert.SerializeObject(itemList)));
									command.ExecuteNonQuery();
								}
								else
								{
									command.CommandText = ("INSERT INTO SceneData VALUES (@Id, @BoxId, @Item)");
									command.Parameters.Add(new SqliteParameter("@Id", null));
									command.Parameters.Add(new SqliteParameter("@BoxId", id));
									string itemJson = JsonConvert.SerializeObject(itemList);
									command.Parameters.Add(new SqliteParameter("@Item", itemJson));
									command.ExecuteNonQuery();
								}
							}
							else
							{
								command.Parameters.Clear();
								command.CommandText = string.Format("SELECT COUNT(*) FROM SceneData WHERE SceneData.BoxId = {0}", id);
								int rowsAffected = Convert.ToInt32(command.ExecuteScalar());
								if (rowsAffected > 0)
								{
									command.CommandText = string.Format("UPDATE SceneData SET Item = @Item WHERE SceneData.BoxId = {0}", id);
									// An empty string marks the box as saved but empty. GetItems
									// then sees that the row exists and returns an empty list
									// instead of the default contents.
									command.Parameters.Add(new SqliteParameter("@Item", string.Empty));
									command.ExecuteNonQuery();
								}
								else
								{
									command.CommandText = ("INSERT INTO SceneData VALUES (@Id, @BoxId, @Item)");
									command.Parameters.Add(new SqliteParameter("@Id", null));
									command.Parameters.Add(new SqliteParameter("@BoxId", id));
									command.Parameters.Add(new SqliteParameter("@Item", string.Empty));
									command.ExecuteNonQuery();
								}
							}
						}
					}
					catch (SqliteException e)
					{
						UnityEngine.Debug.LogError(e);
						// Returning here skips Commit, so changes from earlier holders in this
						// call are rolled back when the transaction is disposed.
						return;
					}
					finally
					{
						if (command != null)
							command.Dispose();
					}
				}
				transaction.Commit();
			}
			connection.Close();
		}
	}

	/// <summary>
	/// Loads the items of box id. Unless useDefault is set, it checks whether the save database has
	/// a SceneData row for the box and reads from there if so, and otherwise from the default
	/// database. It returns null when the box has no row in the save database and the default
	/// yields no references. It returns an empty list when the save database holds the box with an
	/// empty Item value. References whose row is missing are logged and skipped.
	/// </summary>
	public List<BaseItem> GetItems(int id, bool useDefault = false)
	{
		List<BaseItem> items = new List<BaseItem>();
		Item[] itemArray = null;
		bool isBoxExists = false;
		if (!useDefault)
		{
			using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
			{
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    // Only the row's existence matters here, not its Item value. A row holding an
                    // empty string still counts as an existing box.
                    command.CommandText = string.Format("SELECT EXISTS(SELECT SceneData.Item FROM SceneData WHERE SceneData.BoxId = {0})", id);
                    isBoxExists = Convert.ToBoolean(command.ExecuteScalar());
                }
				connection.Close();
			}
		}

		string connectionString = isBoxExists
			? ItemDatabase.Instance.ConnectionString
			: ItemDatabase.Instance.DefaultConnectionString;
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				SqliteDataReader reader = null;
				try
				{
					command.CommandText = Cmd.GetBoxItems(id);
					// ExecuteScalar gives the first matching Item value, or null when there is no
					// row. Convert.ToString turns null into an empty string, so both cases leave
					// itemArray null.
					string readerResult = Convert.ToString(command.ExecuteScalar());
					if (!string.IsNullOrEmpty(readerResult))
					{ 
						itemArray = JsonConvert.DeserializeObject<Item[]>(readerResult);
					}

					if (itemArray != null)
					{
						for (int i = 0; i < itemArray.Length; i++)
						{
							// Weapons are read through the ammo join, because MakeWeapon needs the
							// ammo columns in the same row.
							if (itemArray[i].Table.Equals("WeaponItem"))
							{
								command.CommandText = Cmd.GetWeapon(itemArray[i].Id);
							}
							else
							{
								command.CommandText = Cmd.GetItem(itemArray[i].Table, itemArray[i].Id);
							}

							reader = command.ExecuteReader();
							// No rows means the reference points at nothing. This is logged
							// through Item.ToString, e.g. "Can't find: Id: 7 Table: FoodItem", and
							// the loop moves on.
							if (reader.HasRows)
							{
								ItemFactory factory = null;
								while (reader.Read())
								{
									if (itemFactory.TryGetValue(itemArray[i].Table, out factory))
									{
										items.Add(factory.MakeItem(reader, itemArray[i].Table));
									}
									else
									{
										UnityEngine.Debug.LogError("Unknown type: " + itemArray[i].Table);
									}
								}
							}
							else
							{
								UnityEngine.Debug.LogError("Can't find: " + itemArray[i].ToString());
							}
							// The reader is closed on every pass so the shared command can run the
							// next reference's query.
							reader.Close();
						}
					}
				}
				catch (SqliteException e)
				{
					UnityEngine.Debug.LogError(e);
				}
				finally
				{
					if (reader != null && !reader.IsClosed)
						reader.Close();
				}
			}
			connection.Close();
		}

		// Worked cases: a box saved empty gives isBoxExists true and itemArray null, so an empty
		// list. A box never saved and absent from the default gives null. A box whose references
		// are all missing still gives an empty list.
		return itemArray == null && !isBoxExists ? null : items;
	}

	/// <summary>
	/// Empties SceneData and PickUpData in the database named by connectionString, inside one
	/// transaction. The item tables are not touched, so their rows remain. A SqliteException is
	/// logged and the transaction is still committed, which keeps the first delete if the second
	/// one failed.
	/// </summary>
	public void ClearSavedData(string connectionString)
	{
		using (SqliteConnection connection = new SqliteConnection(connectionString))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					try
					{
						command.CommandText = ("DELETE FROM SceneData");
						command.ExecuteNonQuery();

						command.CommandText = ("DELETE FROM PickUpData");
						command.ExecuteNonQuery();
					}
					catch (SqliteException e)
					{
						UnityEngine.Debug.LogError(e);
					}
				}
				transaction.Commit();
			}
			connection.Close();
		}
	}

	/// <summary>
	/// Copies item definitions from the default database onto the save database. It loads every
	/// default item row into a map keyed by the string in column 1. Then, for each entry, it runs
	/// an UPDATE in the save database that sets that type's descriptive columns on every row whose
	/// Name equals the key. Columns that UpdateItem does not set keep their saved values. The
	/// updates run in one transaction committed at the end, and each failing statement is logged.
	/// </summary>
	public void UpdateSave()
	{
		Dictionary<string, BaseItem> items = new Dictionary<string, BaseItem>();
		// WeaponItem is left out here and read by the next block without the ammo join.
		// SpecialItem is loaded, but UpdateItem has no case for it, so its rows are not updated.
		string[] tables = { "AmmoItem", "AntiradinItem", "AquaItem", "ArmorItem", "BatteryItem", "DrugItem", "EnergyItem", "FoodItem", "GarbageItem", "SpecialItem" };
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.DefaultConnectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				for (int i = 0; i < tables.Length; i++)
				{
					command.CommandText = string.Format("SELECT * FROM {0}", tables[i]);
					SqliteDataReader reader = null;
					try
					{
						reader = command.ExecuteReader();
						while (reader.Read())
						{
							string key = reader.GetString(1);
							// The first row seen for a key wins. A name that repeats within or
							// across tables is taken from the earliest table in this array's
							// order.
							if (!items.ContainsKey(key))
							{
								ItemFactory factory = null;
								if (itemFactory.TryGetValue(tables[i], out factory))
								{
									BaseItem item = factory.MakeItem(reader, tables[i]);
									items.Add(key, item);
								}
								else
								{
									UnityEngine.Debug.LogError("Can't find factory for: " + tables[i]);
								}
							}
						}
						reader.Close();
					}
					catch (SqliteException e)
					{
						UnityEngine.Debug.LogError(e);
					}
					finally
					{
						if (reader != null && !reader.IsClosed)
							reader.Close();
					}
				}
			}
			connection.Close();
		}
		// The weapon block runs after the other tables, so a weapon sharing a name with an already
		// loaded item is not added.
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.DefaultConnectionString))
		{
			connection.Open();
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT * FROM WeaponItem";
				SqliteDataReader reader = null;
				try
				{
					reader = command.ExecuteReader();
					while (reader.Read())
					{
						string key = reader.GetString(1);
						if (!items.ContainsKey(key))
						{
							// Built by hand because this plain SELECT has no ammo columns for
							// MakeWeapon. Ammo is passed as null, since UpdateItem's weapon case
							// reads only the weapon's own fields. The column positions match those
							// MakeWeapon reads up to column 18.
							WeaponItem item = new WeaponItem("WeaponItem",
							                                 reader.GetInt32(0),
							                                 reader.GetString(1),
							                                 reader.GetString(2),
							                                 reader.GetFloat(3),
							                                 reader.GetFloat(4),
							                                 new ItemSize(reader.GetInt32(6), reader.GetInt32(5)),
							                                 reader.GetString(7),
							                                 reader.GetString(8),
							                                 reader.GetString(9),
							                                 (CALIBER)reader.GetInt32(11),
							                                 reader.GetInt32(12),
							                                 reader.GetFloat(13),
							                                 reader.GetFloat(14),
							                                 reader.GetFloat(15),
							                                 reader.GetFloat(16),
							                                 (WearTypes)reader.GetInt32(17),
							                                 (WearState)reader.GetInt32(18),
							                                 null);
							items.Add(key, item);
						}
					}
				}
				catch (SqliteException e)
				{
					UnityEngine.Debug.LogError(e);
				}
				finally
				{
					if (reader != null && !reader.IsClosed)
						reader.Close();
				}
			}
			connection.Close();
		}
		// The updates go to the save database, while the definitions above came from the default
		// database.
		using (SqliteConnection connection = new SqliteConnection(ItemDatabase.Instance.ConnectionString))
		{
			connection.Open();
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				using (SqliteCommand command = connection.CreateCommand())
				{
					foreach (var item in items)
					{
						string cmdText;
						SqliteParameter[] parameters;
						// UpdateItem returns false for types it has no statement for, and those
						// entries are skipped.
						if (UpdateItem(item.Key, item.Value, out cmdText, out parameters))
						{
							command.CommandText = cmdText;
							// The parameters are added after the text is set, and they are cleared
							// after a successful run so the next statement binds only its own
							// values.
							command.Parameters.AddRange(parameters);
							try
							{
								command.ExecuteNonQuery();
                                command.Parameters.Clear();
							}
							catch (SqliteException e)
							{
								UnityEngine.Debug.LogError(e);
							}
						}
					}
				}
				transaction.Commit();
			}
			connection.Close();
		}
	}

	/// <summary>
	/// Builds the UPDATE text and parameters that copy one item's descriptive fields onto every row
	/// of its table whose Name equals name. The statement is chosen by the runtime type name, e.g.
	/// a FoodItem gets an UPDATE FoodItem that sets HealPower and Calories among the shared fields.
	/// For any other type, including SpecialItem, it returns false with empty text and null
	/// parameters.
	/// </summary>
	bool UpdateItem(string name, BaseItem item, out string cmdText, out SqliteParameter[] parameters)
	{
		bool result = true;
		Type type = item.GetType();
		switch (type.Name)
		{
			case "AmmoItem":
				AmmoItem ammo = (AmmoItem)item;
				// {0} is filled twice with the table name: once after UPDATE and once to qualify
				// Name in the WHERE clause.
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "AmmoItem");
				// Parameter names match the placeholders in the text one for one. WearType is
				// bound as its int value, the same form the factories cast back from the reader.
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", ammo.Description),
					new SqliteParameter("@Weight", ammo.Weight),
					new SqliteParameter("@Price", ammo.Price),
					new SqliteParameter("@IconColumn", ammo.IconSize.column),
					new SqliteParameter("@IconRow", ammo.IconSize.row),
					new SqliteParameter("@IconPath", ammo.IconPath),
					new SqliteParameter("@PickUpPath", ammo.PickUpPath),
					new SqliteParameter("@WearType", (int)ammo.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "AntiradinItem":
				AntiradinItem anti = (AntiradinItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "Antiradin = @Antiradin," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "AntiradinItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", anti.Description),
					new SqliteParameter("@Weight", anti.Weight),
					new SqliteParameter("@Price", anti.Price),
					new SqliteParameter("@IconColumn", anti.IconSize.column),
					new SqliteParameter("@IconRow", anti.IconSize.row),
					new SqliteParameter("@IconPath", anti.IconPath),
					new SqliteParameter("@PickUpPath", anti.PickUpPath),
					new SqliteParameter("@Antiradin", anti.AntiRadiation),
					new SqliteParameter("@WearType", (int)anti.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "AquaItem":
				AquaItem aq = (AquaItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "HealPower = @HealPower," +
				                        "Calories = @Calories," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "AquaItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", aq.Description),
					new SqliteParameter("@Weight", aq.Weight),
					new SqliteParameter("@Price", aq.Price),
					new SqliteParameter("@IconColumn", aq.IconSize.column),
					new SqliteParameter("@IconRow", aq.IconSize.row),
					new SqliteParameter("@IconPath", aq.IconPath),
					new SqliteParameter("@PickUpPath", aq.PickUpPath),
					new SqliteParameter("@HealPower", aq.HealPower),
					new SqliteParameter("@Calories", aq.Calories),
					new SqliteParameter("@WearType", (int)aq.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "ArmorItem":
				ArmorItem arm = (ArmorItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "Strength = @Strength," +
				                        "Features = @Features," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "ArmorItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", arm.Description),
					new SqliteParameter("@Weight", arm.Weight),
					new SqliteParameter("@Price", arm.Price),
					new SqliteParameter("@IconColumn", arm.IconSize.column),
					new SqliteParameter("@IconRow", arm.IconSize.row),
					new SqliteParameter("@IconPath", arm.IconPath),
					new SqliteParameter("@PickUpPath", arm.PickUpPath),
					new SqliteParameter("@Strength", arm.Strength),
					new SqliteParameter("@Features", JsonConvert.SerializeObject(arm.Features)),
					new SqliteParameter("@WearType", (int)arm.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "BatteryItem":
				BatteryItem batt = (BatteryItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "Capacity = @Capacity," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "BatteryItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", batt.Description),
					new SqliteParameter("@Weight", batt.Weight),
					new SqliteParameter("@Price", batt.Price),
					new SqliteParameter("@IconColumn", batt.IconSize.column),
					new SqliteParameter("@IconRow", batt.IconSize.row),
					new SqliteParameter("@IconPath", batt.IconPath),
					new SqliteParameter("@PickUpPath", batt.PickUpPath),
					new SqliteParameter("@Capacity", batt.Capacity),
					new SqliteParameter("@WearType", (int)batt.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "DrugItem":
				DrugItem dr = (DrugItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "HealPower = @HealPower," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "DrugItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", dr.Description),
					new SqliteParameter("@Weight", dr.Weight),
					new SqliteParameter("@Price", dr.Price),
					new SqliteParameter("@IconColumn", dr.IconSize.column),
					new SqliteParameter("@IconRow", dr.IconSize.row),
					new SqliteParameter("@IconPath", dr.IconPath),
					new SqliteParameter("@PickUpPath", dr.PickUpPath),
					new SqliteParameter("@HealPower", dr.HealPower),
					new SqliteParameter("@WearType", (int)dr.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "EnergyItem":
				EnergyItem ener = (EnergyItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "Energy = @Energy," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "EnergyItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", ener.Description),
					new SqliteParameter("@Weight", ener.Weight),
					new SqliteParameter("@Price", ener.Price),
					new SqliteParameter("@IconColumn", ener.IconSize.column),
					new SqliteParameter("@IconRow", ener.IconSize.row),
					new SqliteParameter("@IconPath", ener.IconPath),
					new SqliteParameter("@PickUpPath", ener.PickUpPath),
					new SqliteParameter("@Energy", ener.Energy),
					new SqliteParameter("@WearType", (int)ener.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "FoodItem":
				FoodItem fd = (FoodItem)item;
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "HealPower = @HealPower," +
				                        "Calories = @Calories," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "FoodItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", fd.Description),
					new SqliteParameter("@Weight", fd.Weight),
					new SqliteParameter("@Price", fd.Price),
					new SqliteParameter("@IconColumn", fd.IconSize.column),
					new SqliteParameter("@IconRow", fd.IconSize.row),
					new SqliteParameter("@IconPath", fd.IconPath),
					new SqliteParameter("@PickUpPath", fd.PickUpPath),
					new SqliteParameter("@HealPower", fd.HealPower),
					new SqliteParameter("@Calories", fd.Calories),
					new SqliteParameter("@WearType", (int)fd.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "GarbageItem":
				// GarbageItem sets only BaseItem members, so the item is used without a cast.
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "GarbageItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", item.Description),
					new SqliteParameter("@Weight", item.Weight),
					new SqliteParameter("@Price", item.Price),
					new SqliteParameter("@IconColumn", item.IconSize.column),
					new SqliteParameter("@IconRow", item.IconSize.row),
					new SqliteParameter("@IconPath", item.IconPath),
					new SqliteParameter("@PickUpPath", item.PickUpPath),
					new SqliteParameter("@WearType", (int)item.WearType),
					new SqliteParameter("@Name", name)};
				break;

			case "WeaponItem":
				WeaponItem weapon = (WeaponItem)item;
				// The weapon statement adds ModelPath and the weapon's combat figures but not its
				// caliber or ammo link, so the saved AmmoId stays.
				cmdText = string.Format("UPDATE {0} " +
				                        "SET Description = @Description," +
				                        "Weight = @Weight," +
				                        "Price = @Price," +
				                        "IconColumn = @IconColumn," +
				                        "IconRow = @IconRow," +
				                        "IconPath = @IconPath," +
				                        "PickUpPath = @PickUpPath," +
				                        "ModelPath = @ModelPath," +
				                        "AmmoCount = @AmmoCount," +
				                        "Accuracy = @Accuracy," +
				                        "Comfort = @Comfort," +
				                        "Damage = @Damage," +
				                        "FireRate = @FireRate," +
				                        "WearType = @WearType " +
				                        "WHERE {0}.Name = @Name", "WeaponItem");
				parameters = new SqliteParameter[] {
					new SqliteParameter("@Description", weapon.Description),
					new SqliteParameter("@Weight", weapon.Weight),
					new SqliteParameter("@Price", weapon.Price),
					new SqliteParameter("@IconColumn", weapon.IconSize.column),
					new SqliteParameter("@IconRow", weapon.IconSize.row),
					new SqliteParameter("@IconPath", weapon.IconPath),
					new SqliteParameter("@PickUpPath", weapon.PickUpPath),
					new SqliteParameter("@ModelPath", weapon.ModelPath),
					new SqliteParameter("@AmmoCount", weapon.AmmoCount),
					new SqliteParameter("@Accuracy", weapon.Accuracy),
					new SqliteParameter("@Comfort", weapon.Comfort),
					new SqliteParameter("@Damage", weapon.Damage),
					new SqliteParameter("@FireRate", weapon.FireRate),
					new SqliteParameter("@WearType", (int)weapon.WearType),
					new SqliteParameter("@Name", name)};
				break;

			// No statement exists for this type, and the caller skips it when result is false.
			default:
				cmdText = string.Empty;
				parameters = null;
				result = false;
				break;
		}
		return result;
	}

	/// <summary>
	/// Points at one stored item row by its row id and the name of the table it lives in. Single
	/// references are serialized into PickUpData, and lists of them into SceneData. Two references
	/// are equal when both Id and Table match.
	/// </summary>
	public class Item : IEquatable<Item>
	{
		public Item(int id, string table)
		{
			Id = id;
			Table = table;
		}

		public int Id { get; private set; }

		public string Table { get; private set; }

		public bool Equals(Item other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// Compares the Id first, then the Table text, so references to the same id in
			// different tables are not equal.
			if (Id == other.Id && Table.Equals(other.Table)) return true;
			return false;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Item)) return false;
			return Equals((Item)obj);
		}

		/// <summary>
		/// Combines Id and Table with the 17 and 23 multipliers. For Id 5 and a null Table the
		/// result is 17 * 23 + 5 = 396.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 17;
			hash = (hash * 23) + Id.GetHashCode();
			if (Table != null)
				hash = (hash * 23) + Table.GetHashCode();
			return hash;
		}

		public override string ToString()
		{
			return string.Format("Id: {0} Table: {1}", Id, Table);
		}
	}

	/// <summary>
	/// Turns the current row of a reader into an item. Each subclass reads columns by position, so
	/// its indices must follow the column order of its table. The table name is passed as the
	/// item's first constructor argument.
	/// </summary>
	public abstract class ItemFactory
	{
		public abstract BaseItem MakeItem(SqliteDataReader sqReader, string table);
	}

	/// <summary>
	/// Reads columns 0 to 12. As in every factory here, column 6 is passed to ItemSize before
	/// column 5.
	/// </summary>
	class MakeAmmo : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new AmmoItem(table,
				             sqReader.GetInt32(0),
				             sqReader.GetString(1),
				             sqReader.GetString(2),
				             sqReader.GetFloat(3),
				             sqReader.GetFloat(4),
				             new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				             sqReader.GetString(7),
				             sqReader.GetString(8),
				             sqReader.GetInt32(9),
				             (CALIBER)sqReader.GetInt32(10),
				             (WearTypes)sqReader.GetInt32(11),
				             (WearState)sqReader.GetInt32(12)
				            );
		}
	}

	/// <summary>
	/// Reads columns 0 to 8 and 10 to 13. Column 9 is not read.
	/// </summary>
	class SpecialItemFactory : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new SpecialItem(table,
				                sqReader.GetInt32(0),
				                sqReader.GetString(1),
				                sqReader.GetString(2),
				                sqReader.GetFloat(3),
				                sqReader.GetFloat(4),
				                new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				                sqReader.GetString(7),
				                sqReader.GetString(8),
				                sqReader.GetString(10),
				                sqReader.GetString(11),
				                (WearTypes)sqReader.GetInt32(12),
				                (WearState)sqReader.GetInt32(13)
				               );
		}
	}

	/// <summary>
	/// Reads columns 0 to 13, with the value at 10 read as a float and an int at the end.
	/// </summary>
	class MakeAntiradin : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new AntiradinItem(table,
				                  sqReader.GetInt32(0),
				                  sqReader.GetString(1),
				                  sqReader.GetString(2),
				                  sqReader.GetFloat(3),
				                  sqReader.GetFloat(4),
				                  new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				                  sqReader.GetString(7),
				                  sqReader.GetString(8),
				                  sqReader.GetInt32(9),
				                  sqReader.GetFloat(10),
				                  (WearTypes)sqReader.GetInt32(11),
				                  (WearState)sqReader.GetInt32(12),
				                  sqReader.GetInt32(13)
				                 );
		}
	}

	/// <summary>
	/// Column 9 is not read. Column 11 holds the feature list as JSON text, which is deserialized
	/// into an ArmorFeature array and passed last.
	/// </summary>
	class MakeArmor : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new ArmorItem(table,
				              sqReader.GetInt32(0),
				              sqReader.GetString(1),
				              sqReader.GetString(2),
				              sqReader.GetFloat(3),
				              sqReader.GetFloat(4),
				              new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				              sqReader.GetString(7),
				              sqReader.GetString(8),
				              sqReader.GetInt32(10),
				              (WearTypes)sqReader.GetInt32(12),
				              (WearState)sqReader.GetInt32(13),
				              JsonConvert.DeserializeObject<ArmorFeature[]>(sqReader.GetString(11))
				             );
		}
	}

	/// <summary>
	/// Same column layout as MakeAntiradin: columns 0 to 13, with a float at 10 and an int at 13.
	/// </summary>
	class MakeEnergy : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new EnergyItem(table,
				               sqReader.GetInt32(0),
				               sqReader.GetString(1),
				               sqReader.GetString(2),
				               sqReader.GetFloat(3),
				               sqReader.GetFloat(4),
				               new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				               sqReader.GetString(7),
				               sqReader.GetString(8),
				               sqReader.GetInt32(9),
				               sqReader.GetFloat(10),
				               (WearTypes)sqReader.GetInt32(11),
				               (WearState)sqReader.GetInt32(12),
				               sqReader.GetInt32(13)
				              );
		}
	}

	/// <summary>
	/// Reads columns 0 to 14, with a string at 10, a float at 11 and an int at 14.
	/// </summary>
	class MakeFood : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new FoodItem(table,
				             sqReader.GetInt32(0),
				             sqReader.GetString(1),
				             sqReader.GetString(2),
				             sqReader.GetFloat(3),
				             sqReader.GetFloat(4),
				             new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				             sqReader.GetString(7),
				             sqReader.GetString(8),
				             sqReader.GetInt32(9),
				             sqReader.GetString(10),
				             sqReader.GetFloat(11),
				             (WearTypes)sqReader.GetInt32(12),
				             (WearState)sqReader.GetInt32(13),
				             sqReader.GetInt32(14)
				            );
		}
	}

	/// <summary>
	/// Reads columns 0 to 11, the smallest layout here.
	/// </summary>
	class MakeGarbage : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new GarbageItem(table,
				                sqReader.GetInt32(0),
				                sqReader.GetString(1),
				                sqReader.GetString(2),
				                sqReader.GetFloat(3),
				                sqReader.GetFloat(4),
				                new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				                sqReader.GetString(7),
				                sqReader.GetString(8),
				                sqReader.GetInt32(9),
				                (WearTypes)sqReader.GetInt32(10),
				                (WearState)sqReader.GetInt32(11)
				               );
		}
	}

	/// <summary>
	/// Same column layout as MakeFood: columns 0 to 14, with a string at 10 and a float at 11.
	/// </summary>
	class MakeAqua : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new AquaItem(table,
				             sqReader.GetInt32(0),
				             sqReader.GetString(1),
				             sqReader.GetString(2),
				             sqReader.GetFloat(3),
				             sqReader.GetFloat(4),
				             new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				             sqReader.GetString(7),
				             sqReader.GetString(8),
				             sqReader.GetInt32(9),
				             sqReader.GetString(10),
				             sqReader.GetFloat(11),
				             (WearTypes)sqReader.GetInt32(12),
				             (WearState)sqReader.GetInt32(13),
				             sqReader.GetInt32(14)
				            );
		}
	}

	/// <summary>
	/// Expects a row from the WeaponItem and AmmoItem join, with the weapon columns first and the
	/// ammo row's columns from 21 on. The ammo part mirrors MakeAmmo shifted by 21, e.g. MakeAmmo's
	/// caliber at 10 is read here from 31 and its column 12 from 33. Columns 10 and 19 are not
	/// read. These offsets hold only while the weapon part of the row ends at column 20.
	/// </summary>
	class MakeWeapon : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new WeaponItem(table,
				               sqReader.GetInt32(0),
				               sqReader.GetString(1),
				               sqReader.GetString(2),
				               sqReader.GetFloat(3),
				               sqReader.GetFloat(4),
				               new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				               sqReader.GetString(7),
				               sqReader.GetString(8),
				               sqReader.GetString(9),
				               (CALIBER)sqReader.GetInt32(11),
				               sqReader.GetInt32(12),
				               sqReader.GetFloat(13),
				               sqReader.GetFloat(14),
				               sqReader.GetFloat(15),
				               sqReader.GetFloat(16),
				               (WearTypes)sqReader.GetInt32(17),
				               (WearState)sqReader.GetInt32(18),
				               sqReader.GetInt32(20),
				               new AmmoItem("AmmoItem",
				                            sqReader.GetInt32(21),
				                            sqReader.GetString(22),
				                            sqReader.GetString(23),
				                            sqReader.GetFloat(24),
				                            sqReader.GetFloat(25),
							            new ItemSize(sqReader.GetInt32(27), sqReader.GetInt32(26)),
				                            sqReader.GetString(28),
				                            sqReader.GetString(29),
				                            sqReader.GetInt32(30),
				                            (CALIBER)sqReader.GetInt32(31),
				                            (WearTypes)sqReader.GetInt32(32),
				                            (WearState)sqReader.GetInt32(33)
				                           )
				              );
		}
	}

	/// <summary>
	/// Reads columns 0 to 13, with a string at 10 and an int at 13.
	/// </summary>
	class MakeDrug : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new DrugItem(table,
				             sqReader.GetInt32(0),
				             sqReader.GetString(1),
				             sqReader.GetString(2),
				             sqReader.GetFloat(3),
				             sqReader.GetFloat(4),
				             new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				             sqReader.GetString(7),
				             sqReader.GetString(8),
				             sqReader.GetInt32(9),
				             sqReader.GetString(10),
				             (WearTypes)sqReader.GetInt32(11),
				             (WearState)sqReader.GetInt32(12),
							 sqReader.GetInt32(13)
				            );
		}
	}

	/// <summary>
	/// Reads columns 0 to 13, with a float at 10 and an int at 13.
	/// </summary>
	class MakeBattery : ItemFactory
	{
		public override BaseItem MakeItem(SqliteDataReader sqReader, string table)
		{
			return
				new BatteryItem(table,
				                sqReader.GetInt32(0),
				                sqReader.GetString(1),
				                sqReader.GetString(2),
				                sqReader.GetFloat(3),
				                sqReader.GetFloat(4),
				                new ItemSize(sqReader.GetInt32(6), sqReader.GetInt32(5)),
				                sqReader.GetString(7),
				                sqReader.GetString(8),
				                sqReader.GetInt32(9),
				                sqReader.GetFloat(10),
				                (WearTypes)sqReader.GetInt32(11),
				                (WearState)sqReader.GetInt32(12),
				                sqReader.GetInt32(13)
				               );
		}
	}

	/// <summary>
	/// SQL text shared by the methods above. Table names and integer ids are formatted into the
	/// text, while SavePickUp and DeletePickUp use named parameters that the caller binds.
	/// </summary>
	static class Cmd
	{
		/// <summary>
		/// Returns the row id of the latest insert on the same connection, so it has to run on that
		/// connection right after the insert.
		/// </summary>
		public const string LastInsertRowId = "SELECT last_insert_rowid()";

		/// <summary>
		/// Ten values in column order: key, position x, y, z, rotation x, y, z, w, Item JSON and
		/// scene name. Readers depend on this order, e.g. GetPickUp reads the JSON from column 8.
		/// </summary>
		public const string SavePickUp = "INSERT INTO PickUpData VALUES (@Id, @PositionX, @PositionY, @PositionZ, @RotationX, @RotationY, @RotationZ, @RotationW, @Item, @SceneName)";

		public const string DeletePickUp = "DELETE FROM PickUpData WHERE SceneName = @SceneName";

		public static string DeleteItem(string table, int rowId)
		{
			return string.Format("DELETE FROM {0} WHERE Id = {1}", table, rowId.ToString());
		}

		public static string GetItem(string table, int rowId)
		{
			return string.Format("SELECT * FROM {0} WHERE Id = {1}", table, rowId.ToString());
		}

		/// <summary>
		/// WeaponItem gets the ammo join so that every weapon row carries its ammo columns. Other
		/// tables are read with a plain SELECT.
		/// </summary>
		public static string GetAllFromTable(string table)
		{
			if (table == "WeaponItem") {
				return "SELECT * FROM WeaponItem, AmmoItem WHERE AmmoItem.Id = WeaponItem.AmmoId";
			}
			return string.Format("SELECT * FROM {0}", table);
		}

		public static string GetWeapon(int rowId)
		{
			// The same join as in GetAllFromTable, limited to one weapon id.
			return string.Format("SELECT * FROM WeaponItem, AmmoItem WHERE WeaponItem.Id = {0} AND AmmoItem.Id = WeaponItem.AmmoId", rowId.ToString());
		}

		public static string GetWeaponAmmoId(int rowId)
		{
			return string.Format("SELECT WeaponItem.AmmoId FROM WeaponItem WHERE WeaponItem.Id = {0}", rowId);
		}

		public static string GetUniqueId(string key)
		{
			return string.Format("SELECT Id FROM Mapping WHERE Key = '{0}'", key);
		}

		public static string GetBoxItems(int uniqueId)
		{
			// Returns only the Item column, which callers read with ExecuteScalar.
			return string.Format("SELECT Item FROM SceneData WHERE BoxId = {0}", uniqueId.ToString());
		}

		/// <summary>
		/// Places item.Values after VALUES. The caller adds the matching parameters from
		/// GetParameters, plus AmmoId for weapons.
		/// </summary>
		public static string InsertItem(string table, BaseItem item)
		{
			return string.Format("INSERT INTO {0} VALUES {1}", table, item.Values);
		}
	}
}
