/*
 * Reads and writes the 128-byte ID3v1 block at the end of an MP3 file, keeping the tag fields in
 * an MP3 struct that is passed by ref. readMP3Tag fills the struct from the file's last 128 bytes
 * and sets hasID3Tag. updateMP3Tag cleans and truncates the fields, builds a new block, and then
 * either overwrites the old block or appends a new one, depending on hasID3Tag. A file that
 * already has a tag should therefore be read first, or a second block is appended after the first.
 * Errors in either method are shown in a message box rather than thrown.
 */
namespace SYVILIA.MP3Lib {

using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;


	public class MP3Tag 
	{
		public static string getGenreFromID( int GenreID )
		{
			return SYVILIA.Genres.MThreadSingleton_genres.Instance.getGenreFromID( GenreID );			
		}

		public static void readMP3Tag(ref MP3 paramMP3)
		{	
			try
			{
				byte[] buffer;
		
				using (FileStream fs = new FileStream(paramMP3.fileComplete, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{		
					buffer = new byte[128];   // only need last 128 bytes of file

					// A file shorter than 128 bytes makes this seek fail, and the catch below
					// reports it.
					fs.Seek(  -128, System.IO.SeekOrigin.End);
					fs.Read(buffer, 0, 128);
					fs.Close();
				}

				// ISO-8859-1 maps each byte to exactly one char, so the string offsets used below
				// match the byte offsets in the tag.
				Encoding enc = Encoding.GetEncoding("ISO-8859-1");
				string tagText = enc.GetString(buffer);

				if (tagText.Substring(0, 3) == "TAG")
				{
					string tmp;
				

					// Trim keeps the NUL padding, so ParseString cuts at the first control char.
					// For example, "Song" followed by 26 NULs becomes "Song".
					tmp = tagText.Substring(3, 30).Trim();
					paramMP3.id3Title = tmp.Substring(0,ParseString(tmp));

					tmp = tagText.Substring(33, 30).Trim();
					paramMP3.id3Artist = tmp.Substring(0,ParseString(tmp));
				
					tmp = tagText.Substring(63, 30).Trim();
					paramMP3.id3Album = tmp.Substring(0,ParseString(tmp));

					tmp = tagText.Substring(93, 4).Trim();
					paramMP3.id3Year = tmp.Substring(0,ParseString(tmp));
				
					tmp = tagText.Substring(97, 28).Trim();
					paramMP3.id3Comment = tmp.Substring(0,ParseString(tmp));

					// A zero at byte 125 means byte 126 holds a track number (the ID3v1.1 form);
					// otherwise the track is reported as 0.
					if (tagText[125] == 0)
					{
						paramMP3.id3TrackNumber = buffer[126];
					}
					else
					{
						paramMP3.id3TrackNumber = 0;
					}
				
					//read genre
					paramMP3.id3Genre = buffer[127];
			
					paramMP3.hasID3Tag = true;			
				} 
				else
				{
					// With no tag, the fields are cleared so that values from an earlier read
					// don't linger, and hasID3Tag false makes a later update append.
					paramMP3.id3Title = "";
					paramMP3.id3Artist = "";
					paramMP3.id3Album = "";
					paramMP3.id3Year = "";
					paramMP3.id3Comment = "";
					paramMP3.id3TrackNumber = 0;
					paramMP3.id3Genre = 0;
					paramMP3.hasID3Tag = false;
				}
				
			}
			catch(Exception except)
			{
				System.Windows.Forms.MessageBox.Show("Problem with File Read Access in MP3Tag : \r\n\r\n\r\n" + except.Message,
					"MP3 Write ERROR", 
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}


		public static void updateMP3Tag(ref MP3 paramMP3)
		{			
			// This runs before the null-to-empty step, so a null or non-numeric year becomes the
			// current year. For example, "'99" becomes the current year.
			EnsureTagIsDbFriendly(ref paramMP3);

			paramMP3.id3Title = (paramMP3.id3Title == null ? string.Empty : paramMP3.id3Title.Trim());
			paramMP3.id3Artist = (paramMP3.id3Artist == null ? string.Empty : paramMP3.id3Artist.Trim());
			paramMP3.id3Album = (paramMP3.id3Album == null ? string.Empty : paramMP3.id3Album.Trim());
			paramMP3.id3Year = (paramMP3.id3Year == null ? string.Empty : paramMP3.id3Year.Trim());
			paramMP3.id3Comment = (paramMP3.id3Comment == null ? string.Empty : paramMP3.id3Comment.Trim());


			// Since ISO-8859-1 gives one byte per char, these limits keep each Array.Copy inside
			// its field instead of spilling into the next one.
			if (paramMP3.id3Title.Length > 30)
				paramMP3.id3Title = paramMP3.id3Title.Substring(0,30);

			if (paramMP3.id3Artist.Length > 30)
				paramMP3.id3Artist = paramMP3.id3Artist.Substring(0,30);

			if (paramMP3.id3Album.Length > 30)
				paramMP3.id3Album = paramMP3.id3Album.Substring(0,30);

			if (paramMP3.id3Year.Length > 4)
				paramMP3.id3Year = paramMP3.id3Year.Substring(0,4);

			if (paramMP3.id3Comment.Length > 28)
				paramMP3.id3Comment = paramMP3.id3Comment.Substring(0,28);


			// The zero bytes pad each field and leave byte 125 at zero, so every written tag uses
			// the track-number form, even when the track is 0.
			byte[] buffer = new byte[ 128 ];

			for(int x=0; x<buffer.Length; x++)
			{
				buffer[x] = 0;  //empty out buffer
			}

			Encoding enc = Encoding.GetEncoding("ISO-8859-1");
			byte [] enc_sz = enc.GetBytes( "TAG" );
			Array.Copy( enc_sz, 0, buffer, 0, enc_sz.Length );

			enc_sz = enc.GetBytes( paramMP3.id3Title);
			Array.Copy( enc_sz, 0, buffer, 3, enc_sz.Length );

			enc_sz = enc.GetBytes( paramMP3.id3Artist);
			Array.Copy( enc_sz, 0, buffer, 33, enc_sz.Length );

			enc_sz = enc.GetBytes( paramMP3.id3Album);
			Array.Copy( enc_sz, 0, buffer, 63, enc_sz.Length );

			enc_sz = enc.GetBytes( paramMP3.id3Year);
			Array.Copy( enc_sz, 0, buffer, 93, enc_sz.Length );

			enc_sz = enc.GetBytes( paramMP3.id3Comment);
			Array.Copy( enc_sz, 0, buffer, 97, enc_sz.Length );
	
			buffer[126] = paramMP3.id3TrackNumber;

			buffer[127] = paramMP3.id3Genre;
		
			try
			{
				using (FileStream fs = new FileStream(paramMP3.fileComplete, System.IO.FileMode.Open))
				{
					// An existing tag is overwritten in place; otherwise the block is appended
					// after the audio.
					if (paramMP3.hasID3Tag)
						fs.Seek(-128, System.IO.SeekOrigin.End);
					else
						fs.Seek(0, System.IO.SeekOrigin.End);
				
					fs.Write(buffer, 0, 128);
					// Setting the flag means a second update overwrites this block instead of
					// appending another.
					paramMP3.hasID3Tag = true;
					fs.Close();
				}
						
			}
			catch(Exception except)
			{
				System.Windows.Forms.MessageBox.Show("Problem with File Update Access in MP3Tag : \r\n\r\n\r\n" + except.Message,
					"MP3 Write ERROR", 
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		
		private static void EnsureTagIsDbFriendly(ref MP3 paramMP3)
		{
			if (!checkNumeric(paramMP3.id3Year))
				paramMP3.id3Year = DateTime.Now.Year.ToString();

			int trackNum = paramMP3.id3TrackNumber;
			if (trackNum > 255 || trackNum < 0)
				paramMP3.id3TrackNumber = 0;

			int genreNum = paramMP3.id3Genre;
			// An out-of-range genre such as 200 is reset to 0.
			if (genreNum > 147 || genreNum < 0)
				paramMP3.id3Genre = 0;
			
			// Apostrophes, percent signs and commas are removed, and double quotes become spaces
			// before trimming. For example, "Hi", it's in quotes becomes Hi  its.
			stripDBReservedChars( @"'%,", ref paramMP3.id3Title);
			stripDBReservedChars( '"',    ref paramMP3.id3Title);

			stripDBReservedChars( @"'%,", ref paramMP3.id3Artist);
			stripDBReservedChars( '"',    ref paramMP3.id3Artist);

			stripDBReservedChars( @"'%,", ref paramMP3.id3Album);
			stripDBReservedChars( '"',    ref paramMP3.id3Album);
			
			stripDBReservedChars( @"'%,", ref paramMP3.id3Comment);			
			stripDBReservedChars( '"',    ref paramMP3.id3Comment);			
		}
		
		private static void stripDBReservedChars( string toStrip, ref string srcString )
		{
			if (srcString != null)
			{
				foreach (char c in toStrip)
				{
					srcString = srcString.Replace( c.ToString(), string.Empty );					
				}
			}
		}

		/// <summary>
		/// Unlike the string overload, this one replaces the char with a space and then trims, so a
		/// quote at either end disappears entirely.
		/// </summary>
		private static void stripDBReservedChars( char toStrip, ref string srcString )
		{
			if (srcString != null)
			{
				srcString = srcString.Replace( toStrip, ' ' );
				srcString = srcString.Trim();
			}			
		}
		
		/// <summary>
		/// Null or empty strings count as non-numeric; otherwise every char must match \d.
		/// </summary>
		private static bool checkNumeric(string s)
		{
			Regex numeric = new Regex(@"^\d+$");
			if ((s != null) && (!s.Equals(string.Empty)))
			{
				Match isNumeric = numeric.Match(s);

				if (!isNumeric.Success) return false;
				else return true;
			}
			else return false;
		}
		
		/// <summary>
		/// Counts the leading chars that lie between space and 255. For text decoded from
		/// ISO-8859-1, only the control-char check can stop the count.
		/// </summary>
		private static int ParseString(string text)
		{
			int count = 0;

			foreach(char c in text)
			{
				if (c < ' ') 
				{
					break;
				}
				if (c > 255) 
				{
					break;
				}
				count ++;
			}
			return count;
		}
	}


	/// <summary>
	/// The fields are public and the struct is a value type, so the tag methods take it by ref to
	/// change the caller's copy.
	/// </summary>
	public struct MP3
	{
		public string filePath;
		public string fileFileName;
		public string fileComplete;

		public bool hasID3Tag;
		public string id3Title;
		public string id3Artist;
		public string id3Album;
		public string id3Year;
		public string id3Comment;
		public byte id3TrackNumber;
		public byte id3Genre;

		public MP3(string path, string name)
		{
			filePath = path;
			fileFileName = name;
			// The path is expected without a trailing separator; "C:\music\" would give a doubled
			// backslash.
			fileComplete = path + @"\" + name;
			hasID3Tag = false;
			id3Title = null;
			id3Artist = null;
			id3Album = null;
			id3Year = null;
			id3Comment = null;
			id3TrackNumber = 0;
			id3Genre = 0;
		}
	}
}
