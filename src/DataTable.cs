/*
 * Query result holding column names and the rows built from them; AddRow maps each value to the
 * column at the same index.
 */
using System.Collections.Generic;

public class DataTable
{
	public DataTable()
	{
		this.Columns = new List<string>();
		this.Rows = new List<DataRow>();
	}
	
	public List<string> Columns { get; set; }
	public List<DataRow> Rows { get; set; }

	public DataRow this[int row]
	{
		get
		{
			return this.Rows[row];
		}
	}

	public void AddRow(object[] values)
	{
		// A count mismatch throws before any row is added.
		if (values.Length != this.Columns.Count)
		{
			throw new System.IndexOutOfRangeException("The number of values in the row must match the number of column");
		}
		
		DataRow row = new DataRow();
		
		for (int i = 0; i < values.Length; i++)
		{
			row[this.Columns[i]] = values[i];
		}
		
		this.Rows.Add(row);
	}
}
