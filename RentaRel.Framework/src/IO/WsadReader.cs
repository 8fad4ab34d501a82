/*
 * Reads records from a text source by cutting accumulated chunks at caller-given terminator
 * strings, and provides static helpers that parse and format '@'-delimited key:value fields.
 * ReadRec keeps unconsumed text in TemporaryBuffer between calls and refills it through ReadChars.
 * ReadChars reads into a fixed char buffer from BaseTextReader and may strip line breaks and
 * control characters. GetClients and GetClientsField split a record at a fixed marker and pass
 * each piece to SplitMonkeys or GetMonkeyValue.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using RentaRel.Framework.Exceptions;

namespace RentaRel.Framework.IO
{
public class WsadReader : IDisposable
{
private const int BUFFER_SIZE = 2048;

private readonly int m_bufferSize;
private readonly FileStream m_fileStream;
private char[] m_readBuffer;
private static readonly Regex Sm_rgxPlikWsadu = new Regex(@"\d{8}-\d{2}.+.fwd",
RegexOptions.Compiled | RegexOptions.IgnoreCase);

public TextReader BaseTextReader { get; private set; }

public bool PreserveAllChars { get; set; }

protected bool FilterChars { get; private set; }

protected ReadOnlyCollection<char> ReadBuffer => new ReadOnlyCollection<char>(m_readBuffer);

protected int ReadIndex { get; set; }

protected int ReadSize { get; set; }

protected StringBuilder TemporaryBuffer { get; set; }

public WsadReader()
: this(BUFFER_SIZE)
{
}

public WsadReader(int a_bufferSize)
{
m_bufferSize = a_bufferSize;
m_readBuffer = new char[m_bufferSize];
TemporaryBuffer = new StringBuilder(string.Empty);
}

public WsadReader(bool a_filterChars, int a_bufferSize)
: this(a_bufferSize)
{
FilterChars = a_filterChars;
}

public WsadReader(TextReader a_reader, bool a_filterChars)
: this(a_reader, a_filterChars, BUFFER_SIZE)
{
}

public WsadReader(TextReader a_reader, bool a_filterChars, int a_bufferSize)
: this(a_filterChars, a_bufferSize)
{
BaseTextReader = a_reader;
}

public WsadReader(string a_fileName, bool a_filterChars)
: this(a_fileName, a_filterChars, BUFFER_SIZE)
{
}

public WsadReader(string a_fileName, bool a_filterChars, int a_bufSize)
: this(a_filterChars, a_bufSize)
{
m_fileStream = new FileStream(a_fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
BaseTextReader = new StreamReader(m_fileStream, Encoding.GetEncoding(1250));
}

public FileStream FileStreamForBaseTR => m_fileStream;

public static Hashtable SplitMonkeys(string a_monkeys, Hashtable a_old)
{
Throw.IfNull(a_monkeys);

if(a_old == null)
{
a_old = new Hashtable();
}
a_old.Clear();

// Each '@' starts a field whose first four characters are the key, with the value starting after
// the fifth character (the separator FormatMonkeys writes as ':'), so "@ABCD:xyz" yields key
// "ABCD" and value "xyz". Pieces shorter than five characters are skipped, and a repeated key
// keeps its last value.
var splits = a_monkeys.Split('@');
foreach(string squash in splits)
{
    if(squash.Length < 5)
    {
        continue;
    }
    string a_key = squash.Substring(0, 4);
    string a_value = squash.Substring(5);
    a_old[a_key] = a_value;
}

return a_old;
}

public static ArrayList GetClients(string a_record)
{
Throw.IfNull(a_record);

int next;
var result = new ArrayList();

var start = a_record.IndexOf("@3030:300300", StringComparison.Ordinal);
if(start < 0)
{
return result;
}

// 12 is the marker's length. Text before the first marker is ignored, and each segment up to the
// next marker, plus the tail after the last one, becomes one entry.
start += 12;
while((next = a_record.IndexOf("@3030:300300", start, StringComparison.Ordinal)) > 0)
{
result.Add(SplitMonkeys(a_record.Substring(start, next - start), null));
start = next + 12;
}
result.Add(SplitMonkeys(a_record.Substring(start), null));

return result;
}

public static ArrayList GetClientsField(string a_record, string a_field)
{
Throw.IfNull(a_record);

int next;
var result = new ArrayList();

int start = a_record.IndexOf("@3030:300300", StringComparison.Ordinal);
if(start < 0)
{
return result;
}

start += 12;
while((next = a_record.IndexOf("@3030:300300", start, StringComparison.Ordinal)) > 0)
{
result.Add(GetMonkeyValue(a_record.Substring(start, next - start), a_field));
start = next + 12;
}
result.Add(GetMonkeyValue(a_record.Substring(start), a_field));

return result;
}

public static string GetMonkeyValue(string a_record, string a_tag)
{
Throw.IfNull(a_record);
Throw.IfNull(a_tag);

var start = a_record.IndexOf(a_tag, StringComparison.Ordinal);
if(start < 0)
{
return string.Empty;
}
start += a_tag.Length;
if(start >= a_record.Length)
{
return string.Empty;
}
// The value runs to the next '@' or to the end, so for "@ABCD:xyz@EFGH:1" and tag "ABCD:" the
// result is "xyz".
var end = a_record.IndexOf("@", start, StringComparison.Ordinal);
if(end < 0)
{
end = a_record.Length; // end of string
}

return a_record.Substring(start, end - start);
}

public static string FormatMonkeys(Hashtable a_monkeys)
{
if(a_monkeys == null)
{
return string.Empty;
}

var sb = new StringBuilder();

foreach(string kluczyk in a_monkeys.Keys)
{
sb.AppendFormat("@{0}:{1}", kluczyk, a_monkeys[kluczyk]);
}
return sb.ToString();
}

public static string GetNthLine(string a_str, int a_n)
{
if(a_str == null)
{
return a_str;
}

int n = a_n;
int i = 0;

while(n > 0 && (i = a_str.IndexOf('\n', i)) > 0)
{
i++;
n--;
}

if(i < 0)
{
return null;
}

int end = -1;

if(i <= a_str.Length - 1)
{
end = a_str.IndexOf('\n', i);
}

// A trailing "\r\n" or "\n" is excluded: for "a\r\nbc\nd" with a_n 1, i is 3, end goes from 5 to
// 4, and the result is "bc".
if(end < 0)
{
end = a_str.Length - 1; // last character
}
else
{
end--; // pozycja \n
if(end >= i && a_str[end] == '\r')
{
end--; // pozycja \r
}
}

if(end < i)
{
return string.Empty;
}

return a_str.Substring(i, end - i + 1);
}

public static ArrayList SplitByWhitespace(string a_str)
{
Throw.IfNull(a_str);

return new ArrayList(a_str.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
}

public static string GetFileNumber(string a_wsadFileName)
{
if(!Sm_rgxPlikWsadu.IsMatch(a_wsadFileName))
{
return string.Empty;
}
return a_wsadFileName.Substring(9, 2);
}

public string ReadRec(params string[] a_arrTerminator)
{
string data;
var mustRead = false;

var needData = true;
while(true)
{
// A buffer shorter than two characters can't hold text before a terminator, because a match at
// index 0 is not accepted, so more input is read first.
if(TemporaryBuffer.Length < 2) // terminator must fit
{
mustRead = true;
}
if(mustRead)
{
data = ReadChars();
if(data == null)
{
// At end of input the leftover text is returned as the final record. Null is returned only when
// this call read nothing and the buffer is empty.
if(needData)
{
if(TemporaryBuffer.Length > 0)
{
var str = TemporaryBuffer.ToString();
TemporaryBuffer.Length = 0;
return str;
}
return null;
}
var str1 = TemporaryBuffer.ToString();
TemporaryBuffer.Length = 0;
return str1;
}
TemporaryBuffer.Append(data);
needData = false;
}

data = TemporaryBuffer.ToString();

var terminatorIndex = int.MaxValue;
if(data.Length > 1)
{
foreach(string terminator in a_arrTerminator)
{
int idx;
// Searching from index 1 stops a terminator left at the start of the buffer by the previous record
// from producing an empty record. The earliest match over all terminators wins, and the terminator
// stays in the buffer to begin the next record.
if((idx = data.IndexOf(terminator, 1, StringComparison.Ordinal)) > 0)
{
terminatorIndex = Math.Min(terminatorIndex, idx);
}
}

}

if(terminatorIndex < int.MaxValue)
{
var record = data.Substring(0, terminatorIndex);
TemporaryBuffer.Remove(0, terminatorIndex);
return record;
}
mustRead = true;
}
}

protected string ReadChars()
{
ReadSize = BaseTextReader.Read(m_readBuffer, 0, m_readBuffer.Length);
if(ReadSize == 0)
{
return null;
}
// CR and LF are dropped unless PreserveAllChars is set, and with FilterChars any other character
// below a space becomes a space. Compaction happens in place because the write index never passes
// the read index.
if(!PreserveAllChars)
{
var size = 0;
for(var i = 0; i < ReadSize; ++i)
{
if(m_readBuffer[i] != '\r' && m_readBuffer[i] != '\n')
{
if(FilterChars && m_readBuffer[i] < ' ')
{
m_readBuffer[size++] = ' '; // control char -> space
continue;
}
m_readBuffer[size++] = m_readBuffer[i];
}
}

ReadSize = size;

if(ReadSize == 0)
{
return string.Empty;
}
}

return new string(m_readBuffer, 0, ReadSize);
}

public void Dispose()
{
Dispose(true);
GC.SuppressFinalize(this);
}

protected virtual void Dispose(bool a_disposing)
{
if(!a_disposing)
{
return;
}
BaseTextReader?.Dispose();
m_fileStream?.Dispose();
}
}
}
