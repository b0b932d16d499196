/*
 * One table row that sqlite-net maps by property name; Insert fills id from the auto-increment
 * key.
 */
using SQLite;

// One inventory row.
public class ItemDB
{
	[PrimaryKey, AutoIncrement]
	public int id { get; set; }
	public string name { get; set; }
	public int state { get; set; }
	public int unusual { get; set; }
	public int strange { get; set; }
	public int quality { get; set; }
	public string crate { get; set; }
}
