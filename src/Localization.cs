using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Texts by key for the current language. The table is the CSV file Resources/Localization: a
/// header "KEY,language,language...", then one row a key.
/// </summary>
public static class Localization
{
	/// <summary>
	/// Raised when the language changes (by GameData.Language).
	/// </summary>
	public static Action onLocalize;

	private static string _language = "English";
	private static List<string> _languages;
	private static Dictionary<string, List<string>> _texts;

	/// <summary>
	/// A language of the table's header, e.g. "English".
	/// </summary>
	public static string Language
	{
		get { return _language; }
		set { _language = value; }
	}

	/// <summary>
	/// The key's text in the current language, or the key itself when there is none.
	/// </summary>
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return key;
		}
		if (_texts == null)
		{
			LoadTable();
		}

		List<string> row;
		int column = _languages.IndexOf(_language) + 1;
		if (column > 0 && _texts.TryGetValue(key, out row) && column < row.Count && row[column].Length > 0)
		{
			return row[column];
		}
		return key;
	}

	private static void LoadTable()
	{
		_languages = new List<string>();
		_texts = new Dictionary<string, List<string>>();

		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null)
		{
			Debug.Log("Localization: no Resources/Localization table");
			return;
		}

		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0)
		{
			return;
		}
		for (int i = 1; i < rows[0].Count; ++i)
		{
			_languages.Add(rows[0][i]);
		}
		for (int r = 1; r < rows.Count; ++r)
		{
			if (rows[r][0].Length > 0)
			{
				_texts[rows[r][0]] = rows[r];
			}
		}
	}

	/// <summary>
	/// Fields are split by commas. A field in double quotes may hold commas, line breaks and
	/// doubled quotes ("" for "). Empty lines are skipped.
	/// </summary>
	private static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;

		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					++i;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n')
			{
				EndRow(rows, row, field);
				row = new List<string>();
			}
			else if (c != '\r')
			{
				field.Append(c);
			}
		}
		EndRow(rows, row, field);
		return rows;
	}

	private static void EndRow(List<List<string>> rows, List<string> row, StringBuilder field)
	{
		row.Add(field.ToString());
		field.Length = 0;
		if (row.Count > 1 || row[0].Length > 0)
		{
			rows.Add(row);
		}
	}
}
