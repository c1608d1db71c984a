/*
 * Dictionary row keyed by column name; its indexer returns null for missing columns and adds them
 * on set.
 */
using System.Collections.Generic;

public class DataRow : Dictionary<string, object>
{
	public object this[string column]
	{
		get
		{
			if (ContainsKey(column))
			{
				return base[column];
			}
			
			return null;
		}

		set
		{
			if (ContainsKey(column))
			{
				base[column] = value;
			}
			else
			{
				base.Add(column, value);
			}
		}
	}
}
