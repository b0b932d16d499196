using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using UnityEngine;

// The inventory, kept in a SQLite file under the persistent data path.
public class DataService
{
	private SQLiteConnection _connection;

	public DataService(string DatabaseName)
	{
		_connection = new SQLiteConnection(Path.Combine(Application.persistentDataPath, DatabaseName));
		_connection.CreateTable<ItemDB>();
	}

	public List<ItemDB> GetItems()
	{
		return _connection.Table<ItemDB>().OrderBy(x => x.id).ToList();
	}

	// Quality -1 marks a row that updateItemsBase resolves against the crates' drops.
	public void addItem(string name, int state, int unusual, int strange)
	{
		addItem(name, state, unusual, strange, -1, string.Empty);
	}

	public void addItem(string name, int state, int unusual, int strange, int quality, string crate)
	{
		_connection.Insert(new ItemDB { name = name, state = state, unusual = unusual, strange = strange, quality = quality, crate = crate });
	}

	public void removeItem(string name)
	{
		ItemDB row = _connection.Table<ItemDB>().Where(x => x.name == name).FirstOrDefault();
		if (row != null)
		{
			_connection.Delete(row);
		}
	}

	public void removeItem(itemBase item)
	{
		ItemDB row = GetItems().FirstOrDefault(x => x.name == item.item_name && x.state == item.state && x.strange == item.strange && (x.unusual > 0) == item.unusual);
		if (row != null)
		{
			_connection.Delete(row);
		}
	}

	public void removeItem(ItemDB item)
	{
		_connection.Delete(item);
	}

	public void update(ItemDB item)
	{
		_connection.Update(item);
	}

	public void erase()
	{
		_connection.DeleteAll<ItemDB>();
	}

	// Stores the rows again in the order of the column that how names, so that the pages follow it.
	public void sort(string how)
	{
		var column = typeof(ItemDB).GetProperty(how);
		List<ItemDB> rows = GetItems().OrderBy(x => column.GetValue(x)).ToList();

		_connection.RunInTransaction(() =>
		{
			_connection.DeleteAll<ItemDB>();
			_connection.InsertAll(rows);
		});
	}
}
