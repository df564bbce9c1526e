/// <summary>
/// Scans an XML string forward, one tag per Read call. Each call sets tagName, isOpeningTag and,
/// for opening tags, content. Content is the trimmed text up to the next '&lt;'. Attributes are
/// skipped, and Read(endingTag) stops a loop at the matching closing tag.
/// </summary>
public class TinyXmlReader {
	private int		idx;

	public bool		isOpeningTag;
	private string	xmlString	= string.Empty;

	public string	tagName		= string.Empty;
	public string	content		= string.Empty;

	public TinyXmlReader( string newXmlString ) {
		xmlString = newXmlString;
	}

	private int IndexOf( char _c, int _i ) {
		for ( int i = _i; i < xmlString.Length; i++ ) {
			if ( xmlString[i] == _c ) {
				return i;
			}
		}

		return -1;
	}

	public bool Read() {
		// Once idx becomes -1, it stays there, so every later Read returns false.
		if ( idx > -1 ) {
			idx = xmlString.IndexOf( "<", idx );
		}
		if ( idx == -1 ) {
			return false;
		}

		idx++;
		int endTagIdx	= IndexOf( '>', idx );
		int spaceIdx	= IndexOf( ' ', idx );
		// The name ends at the first space or '>', whichever comes first. For "<level id='3'>" the
		// name is "level".
		if ( spaceIdx == -1 || endTagIdx < spaceIdx ) {
			spaceIdx = endTagIdx;
		}
		if ( endTagIdx == -1 ) {
			return false;
		}

		tagName = xmlString.Substring( idx, spaceIdx - idx );
		// Moving idx to the '>' makes the next search begin after this tag.
		idx		= endTagIdx;

		if ( tagName.StartsWith( "/" ) ) {
			isOpeningTag = false;
			tagName		 = tagName.Remove( 0, 1 );
		}
		else {
			isOpeningTag = true;
		}

		if ( isOpeningTag ) {
			int nextOpenTag = xmlString.IndexOf( "<", idx );
			if ( nextOpenTag == -1 ) {
				return false;
			}

			// For "<name> Moon </name>", content becomes "Moon". An opening tag with no later '<'
			// makes Read return false.
			content = xmlString.Substring( idx + 1, nextOpenTag - idx - 1 );
			content = content.Trim();
		}

		return true;
	}

	public bool Read( string endingTag ) {
		bool readResult = Read();

		// This returns false at "</endingTag>", which ends a loop such as while
		// (reader.Read("levels")).
		if ( tagName == endingTag && !isOpeningTag ) {
			readResult = false;
		}

		return readResult;
	}
}
