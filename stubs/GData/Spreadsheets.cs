// Stands in for the Google Spreadsheets API (Google.GData.Spreadsheets): the service, its queries,
// feeds and entries. No network is reached: every query throws GDataRequestException.
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public class SpreadsheetsService : Service
    {
        public SpreadsheetsService(string applicationName) : base(applicationName)
        {
        }

        public SpreadsheetFeed Query(SpreadsheetQuery query)
        {
            throw OAuthUtil.Offline("spreadsheets.google.com");
        }

        public WorksheetFeed Query(WorksheetQuery query)
        {
            throw OAuthUtil.Offline("spreadsheets.google.com");
        }

        public CellFeed Query(CellQuery query)
        {
            throw OAuthUtil.Offline("spreadsheets.google.com");
        }
    }

    public class SpreadsheetQuery : FeedQuery
    {
        public SpreadsheetQuery() : base("https://spreadsheets.google.com/feeds/spreadsheets/private/full")
        {
        }
    }

    public class WorksheetQuery : FeedQuery
    {
        public WorksheetQuery(string uri) : base(uri)
        {
        }
    }

    public class CellQuery : FeedQuery
    {
        public CellQuery(string uri) : base(uri)
        {
        }
    }

    public class SpreadsheetFeed : AtomFeed
    {
    }

    public class WorksheetFeed : AtomFeed
    {
    }

    public class CellFeed : AtomFeed
    {
    }

    public class SpreadsheetEntry : AtomEntry
    {
    }

    public class WorksheetEntry : AtomEntry
    {
        public string CellFeedLink { get; set; }

        public uint Rows { get; set; }
    }

    public class CellEntry : AtomEntry
    {
        public string Value { get; set; }

        public string NumericValue { get; set; }
    }
}
