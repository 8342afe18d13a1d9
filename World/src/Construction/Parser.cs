/*
 * Turns world text into a list of FileTile records plus the room-grid dimensions. LoadWorld drives
 * one pass over a shared cursor, currentPosition. First it checks the magic word and the version,
 * then it reads four integers for the room grid. FindFileTiles then records the start and end
 * offset of every tile block, and ReadFileTile re-reads each block into a type, x, y and named
 * Variables. A token is a run of letters, digits, '[', ']', '.' or '-' ended by whitespace or a
 * brace, and a value written in brackets may hold spaces and braces.
 */
namespace World.Construction
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Core.Utility;

	/// <summary>
	/// Parsed record of one tile block: its object type, its position and its named values, built
	/// by Parser.ReadFileTile.
	/// </summary>
	public class FileTile
	{
		internal FileTile(Core.Point position, ObjectType type, Dictionary<string, Variable> variables)
		{
			this.Position = position;
			this.Type = type;
			this.Variables = variables;
		}
		
		public int X { get { return this.Position.X; } }
		public int Y { get { return this.Position.Y; } }
		public Core.Point			Position	{ get; private set; }
		public ObjectType			Type		{ get; private set; }
		public Dictionary<string, Variable>
									Variables	{ get; private set; }
	}
	
	public class Parser
	{
		private const string MagicValue = "IttleDewMap";
		private const string SupportedVersion = "2";
		/// <summary>
		/// Characters that end a token; braces are included so a token stops right at a block edge.
		/// </summary>
		private static readonly char[] Separators;
		private static readonly char[] ValidIdentifiers;

		private const char BlockStart = '{';
		private const char BlockEnd = '}';
		private const char StringStart = '[';
		private const char StringEnd = ']';

		static Parser()
		{
			Separators = new char[] { ' ', '\r', '\n', '\t', BlockStart, BlockEnd };

			// Capacity: 26 lower-case, 26 upper-case, 10 digits, plus '[', ']', '.' and '-'.
			List<char> validValueChars = new List<char>(26 + 26 + 10 + 4);
			for (int ch = 0; ch <= 26 - 1; ch++)
			{
				validValueChars.Add((char)('a' + ch));
				validValueChars.Add((char)('A' + ch));
			}
			for (int num = 0; num <= 10 - 1; num++)
			{
				validValueChars.Add((char)('0' + num));
			}
			validValueChars.Add(StringStart);
			validValueChars.Add(StringEnd);
			// '.' and '-' count as token characters, so a sign or a dot stays inside one token.
			validValueChars.Add('.');
			validValueChars.Add('-');
			ValidIdentifiers = validValueChars.ToArray();
		}

		public Parser()
		{
			FileTiles = new List<FileTile>(4200);	// 30x15x60/4
			// Sized like FileTiles because FindFileTiles adds one offset per tile.
			this.tileOffsets = new List<FileTileOffset>(FileTiles.Capacity);
		}

		public List<FileTile> FileTiles { get; private set; }
		public int RoomWidth { get; private set; }
		public int RoomHeight { get; private set; }
		public int RoomHorizontalCount { get; private set; }
		public int RoomVerticalCount { get; private set; }

		private string data;
		private int currentPosition;
		/// <summary>
		/// Character range of one tile block: Start is the index of its first token character and
		/// End is the index of its closing '}'.
		/// </summary>
		private struct FileTileOffset
		{
			public int Start;
			public int End;

			public FileTileOffset(int start, int end)
			{
				this.Start = start;
				this.End = end;
			}
		}
		private List<FileTileOffset> tileOffsets;

		/// <summary>
		/// Clears the results of any earlier load so one Parser can be reused. The three steps must
		/// run in this order because each one reads on from where the previous one left
		/// currentPosition; data is dropped afterwards.
		/// </summary>
		public void LoadWorld(string worldData)
		{
			this.tileOffsets.Clear();
			FileTiles.Clear();
			this.currentPosition = 0;

			this.data = worldData;
			VerifyFileFormat();
			ReadWorldDimensions();
			ReadFileTiles();
			this.data = null;
		}

		/// <summary>
		/// Removes Wall and Decoration tiles in place; i is stepped back after each removal so the
		/// element that slides into slot i is also checked.
		/// </summary>
		public void RemoveRoomObjects()
		{
			for (int i = 0; i < FileTiles.Count; i++)
			{
				if (FileTiles[i].Type == ObjectType.Wall || FileTiles[i].Type == ObjectType.Decoration)
				{
					FileTiles.RemoveAt(i--);
				}
			}
		}
		
		/// <summary>
		/// Skips to the first token character at or after currentPosition, takes the characters up
		/// to the next separator and leaves currentPosition on that separator. For "  12 {" read
		/// from 0 it returns "12" and stops at index 4. If no separator follows the token,
		/// IndexOfAny gives -1 and Substring throws.
		/// </summary>
		private string NextString()
		{
			int startIndex = data.IndexOfAny(ValidIdentifiers, this.currentPosition);
			int nextIndex = data.IndexOfAny(Separators, startIndex);
			
			string ret = data.Substring(startIndex, nextIndex - startIndex);
			
			this.currentPosition = nextIndex;
			return ret;
		}

		private int NextInt()
		{
			// Reads the next token as an integer using the shared parsing culture; a non-numeric
			// token makes int.Parse throw FormatException.
			return int.Parse(NextString(), Core.Utility.Parsing.Culture);
		}

		/// <summary>
		/// The first token must be the magic word and the second must be exactly "2"; either
		/// mismatch throws a ParseException that quotes the token read.
		/// </summary>
		private void VerifyFileFormat()
		{
			string curString = NextString();
			if (curString != MagicValue)
			{
				throw new ParseException(string.Format("Invalid magic value ({0}).", curString));
			}
			
			curString = NextString();
			if(curString != SupportedVersion)
			{
                throw new ParseException(string.Format("Unsupported version ({0}).", curString));
			}
		}

		private void ReadWorldDimensions()
		{
			// The file's room counts are stored minus 2, so a value of 8 gives RoomHorizontalCount
			// 6.
			RoomHorizontalCount = NextInt() - 2;
			RoomVerticalCount = NextInt() - 2;
			RoomWidth = NextInt();
			RoomHeight = NextInt();
		}

		private void ReadFileTiles()
		{
			// All block ranges are found first; each one is then parsed by moving currentPosition
			// to its Start.
			FindFileTiles();
			foreach (FileTileOffset item in this.tileOffsets)
			{
				ReadFileTile(item);
			}
		}

		private void ReadFileTile(FileTileOffset item)
		{
			// Each block begins with three integers: the object type, x and y.
			this.currentPosition = item.Start;
			ObjectType type = (ObjectType)NextInt();
			int x = NextInt();
			int y = NextInt();

			Dictionary<string, Variable> variables = new Dictionary<string, Variable>();
			int endPosition = item.End;
			int nextIndex = data.IndexOfAny(ValidIdentifiers, this.currentPosition);
			// Reads name/value pairs until the next token character lies at or past the block's
			// closing '}', or none is left (-1). A name that appears twice in one block makes
			// Dictionary.Add throw.
			while (nextIndex > 0 && nextIndex < endPosition)
			{
				string name = NextString();
				variables.Add(name, NextVariable());
				
				nextIndex = data.IndexOfAny(ValidIdentifiers, this.currentPosition);
			}

			FileTiles.Add(new FileTile(new Core.Point(x, y), type, variables));
		}
		
		private Variable NextVariable()
		{
			string value;
			// currentPosition sits on the separator after the name, so a '[' right after that one
			// character marks a bracketed value. That value is taken verbatim up to the next ']',
			// spaces included: "message [Hi there]" gives "Hi there". If more whitespace comes
			// before the '[', NextString reads the value as an ordinary token with its brackets
			// kept.
			if (data[this.currentPosition + 1] == StringStart)
			{
				int start = this.currentPosition + 2;
				int stop = data.IndexOf(StringEnd, start);
				
				value = data.Substring(start, stop - start);
				
				this.currentPosition = stop + 1;
			}
			else
			{
				value = NextString();
			}
			
			return new Variable(value);
		}

		private void FindFileTiles()
		{
			// Starts just after the dimensions; FindTile advances findPosition and adds offsets
			// until no '{' remains after the last block.
			int findPosition = this.currentPosition;
			while (FindTile(ref findPosition));
		}

		private bool FindTile(ref int findPosition)
		{
			FileTileOffset current;
			// Start is the first token character after the previous block's end, so an opening '{'
			// is skipped over.
			current.Start = this.data.IndexOfAny(ValidIdentifiers, findPosition);
			current.End = this.data.IndexOf(BlockEnd, current.Start);
			// A '}' inside a bracketed value does not end the block.
			int open = this.data.IndexOf(StringStart, current.Start);
			// Example: for "tag [a}b] }", End first lands on the '}' inside the brackets, then
			// moves to the '}' after "]".
			while (open >= 0 && open < current.End)
			{
				int close = this.data.IndexOf(StringEnd, open);
				current.End = this.data.IndexOf(BlockEnd, close);
				open = this.data.IndexOf(StringStart, close);
			}
			findPosition = current.End;
			this.tileOffsets.Add(current);

			// The offset is stored before this check, so the last block is kept even though no '{'
			// follows it.
			return this.data.IndexOf(BlockStart, findPosition) >= 0;
		}
	}
}
