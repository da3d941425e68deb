namespace QuabeRex
{
	using System;
	using System.Text.RegularExpressions;

	public static class SubRipParser
	{
	    /// <summary>
	    /// Parses a SubRip(.srt) file string to a subtitle collection
	    /// </summary>
	    /// <param name="text">file content</param>
	    /// <returns>subtitle collection</returns>
	    public static Subtitle[] Parse(string text)
	    {
	        if (text == null)
	            throw new ArgumentNullException();
	 
	        // Text runs lazily up to the first blank line or end of input, so each cue stops at
	        // its blank separator.
	        Regex regex = new Regex(@"(?<Order>\d+)\r?\n" +
	                    @"(?<StartTime>(\d\d:){2}\d\d,\d{3})[ \t]*-->[ \t]*(?<EndTime>(\d\d:){2}\d\d,\d{3})\r?\n" +
	                    @"(?<Text>(.|[\r?\n])+?(?=\r?\n\r?\n|$))");
	 
	        MatchCollection matches = regex.Matches(text);
	        // Every match here is successful, so each slot gets a filled Subtitle; zero matches
	        // gives an empty array.
	        Subtitle[] subtitles = new Subtitle[matches.Count];
	 
	        for (int i = 0; i < matches.Count; i++)
	        {
	            Match match = matches[i];
				subtitles[i] = new Subtitle();
	            Subtitle subtitle = subtitles[i];
	 
	            if (match.Success)
	            {
	                subtitle.StartTime = ParseTimeSpan(match.Groups["StartTime"].Value); // #1 convert these string values to TimeSpan values
	                subtitle.EndTime = ParseTimeSpan(match.Groups["EndTime"].Value);
	                subtitle.Text = match.Groups["Text"].Value;
	            }
	        }
	 
	        return subtitles;
	    }
	 
	    private static TimeSpan ParseTimeSpan(string text)
	    {
	        try
	        {
	            // Only the first pattern match is used; if none matches, the empty groups make
	            // int.Parse throw FormatException.
	            Regex regex = new Regex(@"(?<Hours>\d\d):(?<Minutes>\d\d):(?<Seconds>\d\d),(?<Milliseconds>\d{3})");
	            Match match = regex.Match(text);
	 
	            // #2 Create a new TimeSpan from the 4 components we have parsed
	            TimeSpan timeSpan = new TimeSpan(0, int.Parse(match.Groups["Hours"].Value),
	                int.Parse(match.Groups["Minutes"].Value),
	                    int.Parse(match.Groups["Seconds"].Value),
	                        int.Parse(match.Groups["Milliseconds"].Value));
	 
	            return timeSpan;
	        }
	        catch (FormatException exc) // #3 The TimeSpan may not be parsed due two reasons: Invalid Format or Int Overflow
	        {
	            MTDebug.LogError(string.Format("SubRip Parse Error: \"{0}\" doesn't have valid format.\nDetails:\n{1}", text, exc.Message));
	            // Logs, then rethrows, so one bad timestamp aborts the whole Parse call.
	            throw;
	        }
	        catch (OverflowException exc)
	        {
				MTDebug.LogError(string.Format("SubRip Parse Error: \"{0}\" doesn't have valid range.\nDetails:\n{1}", text, exc.Message));
	            throw;
	        }
	    }
	}
	 
	public class Subtitle
	{
	    /// <summary>
	    /// Start Time
	    /// </summary>
	    public TimeSpan StartTime { get; set; }
	 
	    /// <summary>
	    /// End Time
	    /// </summary>
	    public TimeSpan EndTime { get; set; }
	 
	    /// <summary>
	    /// Subtitle Text
	    /// </summary>
	    public string Text { get; set; }
	}
}
