/*
 * Wraps a Google spreadsheet so cell values can be read by A1 address or by row and column.
 * MTSpreadsheet fetches each worksheet by title on first request and caches it. Each MTWorksheet
 * loads its whole cell feed once in its constructor, so later reads use only in-memory
 * dictionaries. A missing cell or unparsable text is logged through Unity's Debug.Log and becomes
 * an empty string or zero instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security;
using Google.GData.Client;
using Google.GData.Spreadsheets;

using UnityEngine;

namespace QuabeRex.GoogleAPI
{
	public class GoogleParams
	{
		public string clientId;
		public string clientSecret;
		public string refreshToken;
		public string scope;
		public string redirectUri;
	}

	public class MTSpreadsheet
	{
		public SpreadsheetEntry sheet;
		/// <summary>
		/// Keyed by worksheet title. It also stores null for titles the query did not find, so a
		/// miss is queried only once.
		/// </summary>
		Dictionary<string, MTWorksheet> _worksheets;
		SpreadsheetsService _service;

		public MTSpreadsheet(SpreadsheetEntry sheet, SpreadsheetsService service)
		{
			this.sheet = sheet;
			_service = service;
			_worksheets = new Dictionary<string, MTWorksheet>();
		}

		public MTWorksheet GetWorksheet(string name)
		{
			if (!_worksheets.ContainsKey(name))
			{
				// Finds the worksheets feed URL among the spreadsheet entry's links, then narrows
				// the query to the worksheet whose title equals name.
				AtomLink link = sheet.Links.FindService("http://schemas.google.com/spreadsheets/2006#worksheetsfeed", null);
				WorksheetQuery query = new WorksheetQuery(link.HRef.ToString());
				query.Title = name;
				WorksheetFeed feed = _service.Query(query);
				if (feed.Entries.Count > 0)
					_worksheets[name] = new MTWorksheet(feed.Entries[0] as WorksheetEntry, _service);
				else
					_worksheets[name] = null;
			}
			return _worksheets[name];
		}
	}

	public class MTWorksheet
	{
		public WorksheetEntry sheet;
		/// <summary>
		/// Both dictionaries hold the same cells. This one is keyed by cell title, e.g. "B3", and
		/// _cellsRC by the last segment of the entry id, e.g. an id ending in "/R3C2" gives "R3C2",
		/// which is the form the row-and-column overloads build.
		/// </summary>
		Dictionary<string, CellEntry> _cellsA1;
		Dictionary<string, CellEntry> _cellsRC;

		public MTWorksheet(WorksheetEntry sheet, SpreadsheetsService service)
		{
			this.sheet = sheet;
			CellQuery query = new CellQuery(sheet.CellFeedLink);
			CellFeed cellFeed = service.Query(query);
			_cellsA1 = new Dictionary<string, CellEntry>();
			_cellsRC = new Dictionary<string, CellEntry>();
			foreach(CellEntry entry in cellFeed.Entries)
			{
				// Dictionary.Add throws on a repeated key, so two entries with the same title or
				// id ending stop construction.
				_cellsA1.Add(entry.Title.Text, entry);
				_cellsRC.Add(entry.Id.Uri.Content.Substring(entry.Id.Uri.Content.LastIndexOf("/") + 1), entry);
			}
		}

		/// <summary>
		/// Returns the row count reported by the worksheet entry, not the number of cells loaded.
		/// </summary>
		public uint RowCount
		{
			get
			{
				return sheet.Rows;
			}
		}

		public bool HasCell(int row, int col)
		{
			string address = "R" + row + "C" + col;
			return _cellsRC.ContainsKey(address);
		}

		public bool HasCell(string address)
		{
			return _cellsA1.ContainsKey(address);
		}

		public CellEntry GetCell(int row, int col)
		{
			string address = "R" + row + "C" + col;
			if (_cellsRC.ContainsKey(address))
				return _cellsRC[address];
			else
			{
				Debug.Log("Cannot find cell at " + row + "," + col + " of sheet " + sheet.Title.Text + "!");
				return null;
			}
		}

		public CellEntry GetCell(string address)
		{
			if (_cellsA1.ContainsKey(address))
				return _cellsA1[address];
			else
			{
				Debug.Log("Cannot find cell at " + address + " of sheet " + sheet.Title.Text + "!");
				return null;
			}
		}

		public string GetStringValue(int row, int col)
		{
			CellEntry cell = GetCell(row, col);
			// A missing cell yields an empty string, which the integer getters then log a second
			// time as unparsable and turn into 0.
			return cell == null ? string.Empty : cell.Value;
		}

		public string GetStringValue(string address)
		{
			CellEntry cell = GetCell(address);
			return cell == null ? string.Empty : cell.Value;
		}

		public ulong GetULongtValue(int row, int col)
		{
			return ParseUlong(GetStringValue(row, col), row + "," + col);
		}

		public ulong GetULongtValue(string address)
		{
			return ParseUlong(GetStringValue(address), address);
		}

		public int GetIntValue(int row, int col)
		{
			return ParseInt(GetStringValue(row, col), row + "," + col);
		}

		public int GetIntValue(string address)
		{
			return ParseInt(GetStringValue(address), address);
		}

		public float GetFloatValue(int row, int col)
		{
			CellEntry cell = GetCell(row, col);
			// Reads NumericValue rather than Value. A missing cell returns 0 after GetCell's log,
			// with no second parse log.
			return cell == null ? 0 : ParseFloat(cell.NumericValue, row + "," + col);
		}

		public float GetFloatValue(string address)
		{
			CellEntry cell = GetCell(address);
			return cell == null ? 0 : ParseFloat(cell.NumericValue, address);
		}

		int ParseInt(string value, string address)
		{
			int result;
			if (int.TryParse(value, out result))
				return result;
			else
			{
				Debug.Log("Cannot parse int value (" + value + ") at " + address + " of sheet " + sheet.Title.Text + "!");
				return 0;
			}
		}

		ulong ParseUlong(string value, string address)
		{
			ulong result;
			if (ulong.TryParse(value, out result))
				return result;
			else
			{
				Debug.Log("Cannot parse ulong value (" + value + ") at " + address + " of sheet " + sheet.Title.Text + "!");
				return 0;
			}
		}

		float ParseFloat(string value, string address)
		{
			// Parses as a double and then narrows to float, so "0.1" comes back as the nearest
			// float, about 0.10000000149.
			double result;
			if (double.TryParse(value, out result))
				return (float)result;
			else
			{
				Debug.Log("Cannot parse float value (" + value + ") at " + address + " of sheet " + sheet.Title.Text + "!");
				return 0;
			}
		}
	}
}
