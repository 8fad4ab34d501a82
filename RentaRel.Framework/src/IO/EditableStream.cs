/*
 * Presents a base stream with pending byte edits applied, and leaves the base stream untouched
 * until Save is called. Each edit is an EditOp that replaces InputLength bytes of the base stream
 * at InputOffset with the bytes of newString, which appear at OutputOffset in the edited view. The
 * same EditOp objects sit in two lists, one sorted by input offset and one by output offset.
 * Write, Insert, RemoveAt and EditAt build an EditOp and pass it to MergeOut, which folds it into
 * touching neighbours or adds it and shifts the output offsets of later edits. Read walks the
 * output-ordered list, copying new bytes from edits and mapping the gaps back to base-stream
 * offsets, while Save orders edits and unchanged stretches so no write destroys data still to be
 * moved, then applies them in place.
 */
using System;
using System.IO;
using System.Collections;

namespace RentaRel.Framework.IO
{
	public class EditableStream : Stream
	{
		private Stream                m_stream;
		/// <summary>
		/// Current position in the edited view, not in the base stream; Seek and the Position
		/// setter clamp it to 0..StreamLengthOut, and Read and Write advance it by the bytes they
		/// handle.
		/// </summary>
		private long                  m_outPosition;
		/// <summary>
		/// Progress state used during Save: m_baseProgress is the fraction of total cost done by
		/// finished operations, m_costFactor the running operation's share of the total, and
		/// m_currentOpCost the fraction of that operation done so far, which MoveOp updates chunk
		/// by chunk.
		/// </summary>
		private double                m_baseProgress;
		private double                m_costFactor;
		private double                m_currentOpCost;
		/// <summary>
		/// Edits sorted by InputOffset; PrepareSaveOps walks this order to find the untouched
		/// stretches of the base stream between edits.
		/// </summary>
		private readonly ArrayList m_operationsIn  = new ArrayList();
		public  ArrayList          OperationsOut { get { return m_operationsOut; } }
		/// <summary>
		/// Holds the same EditOp objects as m_operationsIn, sorted by OutputOffset; Read, MergeOut
		/// and Delta rely on this order, and every change in an op's length shifts the OutputOffset
		/// of all entries after it.
		/// </summary>
		private readonly ArrayList m_operationsOut = new ArrayList();

		public EditableStream(Stream a_baseStream)
		{
			m_stream = a_baseStream;
		}

		//=========================================================================================
		public Stream BaseStream
		{
			get
			{
				return m_stream;
			}
			set
			{
				// Pending edits hold offsets into the old base stream, so replacing the stream
				// discards them.
				m_stream =  value;
				ClearChanges();
			}
		}

		//=========================================================================================
		private void ClearChanges()
		{
			m_operationsIn.Clear();
			OperationsOut.Clear();
		}

		//=========================================================================================
		public long StreamLengthIn
		{
			get
			{
				// -1 signals that no base stream is set.
				return m_stream != null ? m_stream.Length : -1;
			}
		}

		//=========================================================================================
		public long Delta
		{
			get
			{
				if (OperationsOut.Count == 0) 
				{
					return 0;
				}
				
				// Only the last edit in output order is needed, because past its end Read maps the
				// view onto the base stream with a constant shift. For a single 3-byte insertion
				// at offset 10 (InputOffset 10, InputLength 0) this gives 10 - 10 + 3 = 3, so
				// StreamLengthOut is StreamLengthIn + 3.
				EditOp editOp  = OperationsOut[OperationsOut.Count-1] as EditOp;
				return editOp.OutputOffset - editOp.InputOffset + editOp.Delta;
			}
		}

		//=========================================================================================
		public long StreamLengthOut
		{
			get
			{
				return m_stream != null ? m_stream.Length + Delta : -1;
			}
		}

		//=========================================================================================
		public void InsertAt(long a_newPosition, byte[] a_array)
		{
			EditOp editOp   = new EditOp();
			// The array is kept by reference, so changing it afterwards changes the pending
			// insertion; InputLength stays 0, so no base bytes are replaced.
			editOp.newString      = a_array;
			editOp.CalcOutputLen();
			editOp.OutputOffset = a_newPosition;
			MergeOut(editOp);
		}

		//=========================================================================================
		public void Insert(byte[] a_array, int a_offset, int a_count)
		{
			EditOp editOp   = new EditOp();
			// Copied, unlike the other insert methods, so the caller may reuse its buffer.
			editOp.newString      = new byte[a_count];
			System.Array.Copy(a_array, a_offset, editOp.newString, 0, a_count);
			editOp.CalcOutputLen();
			// The insertion goes at the current position, and the position is not advanced.
			editOp.OutputOffset = m_outPosition;
			MergeOut(editOp);
		}

		//=========================================================================================
		public void Insert(byte[] a_array)
		{
			EditOp editOp   = new EditOp();
			editOp.newString      = a_array;
			editOp.CalcOutputLen();
			editOp.OutputOffset = m_outPosition;
			MergeOut(editOp);
		}

		//=========================================================================================
		public void RemoveAt(long a_nNewPosition, int a_nLength)
		{
			EditOp editOp   = new EditOp();
			// An edit with no new bytes, so the view drops a_nLength bytes starting at
			// a_nNewPosition.
			editOp.InputLength    = a_nLength;
			editOp.OutputOffset = a_nNewPosition;
			MergeOut(editOp);
		}

		//=========================================================================================
		public void EditAt(long a_nNewPosition, int a_nOldLength, byte[] a_arrNew)
		{
			EditOp editOp   = new EditOp();
			editOp.newString      = a_arrNew;
			// The view grows or shrinks by the difference between the new array's length and
			// a_nOldLength.
			editOp.InputLength    = a_nOldLength;
			editOp.CalcOutputLen();
			editOp.OutputOffset = a_nNewPosition;
			MergeOut(editOp);
		}

		//=========================================================================================
		/// <summary>
		/// Metoda scala podaną operację edycji z podglądem z istniejącymi operacjami bazowymi
		/// </summary>
		/// <param name="a_editOp">
		/// Operacja edycji podglądu.  Jeżeli zaraport Output(a_editOp) ma niezerową część
		/// wspólną z Output jakichś operacji bazowych, te operacje zostają odczytane i
		/// w rezultacie może być wykonana tylko jedna scalona operacja.  W przeciwnym
		/// razie zostanie wykonanych wiele operacji.
		/// </param>
		public void MergeOut(EditOp a_editOp)
		{
			// Counts successful merges; zero means the edit touched no existing op and is added as
			// a separate entry.
			int mergeCount = 0;
			bool processed = false;
			// True only on the first pass, while a_editOp is not yet listed; on later passes
			// a_editOp is the op produced by the previous merge and is already in both lists, so
			// the Merge methods remove it before folding it into a neighbour.
			bool newOp = true;
			do
			{
				processed = false;
				// wyznacz i uporządkuj operacje Out mające nieznikomą część wspólną
				// z operacją edycji podglądu:
				int nBefore, nAfter;
				FindOutputOp(a_editOp.OutputOffset, out nBefore, out nAfter);
				//zabieg umożliwia lepsze scalanie kolejnych operacji
				processed = MergeBefore(ref a_editOp, nBefore, newOp) || MergeAfter(ref a_editOp, nAfter, newOp);
				newOp = false;
				if (processed)
					mergeCount += 1;
			} while (processed && a_editOp != null);

			if (mergeCount == 0)
			{//żadna z operacji nie została dołączona, więc dodaj nową
				// A new edit may not claim base bytes past the end of the base stream; writing 8
				// bytes at offset 96 of a 100-byte stream keeps InputLength 4.
				if (a_editOp.InputOffset + a_editOp.InputLength > m_stream.Length)
					a_editOp.InputLength = (int)(m_stream.Length - a_editOp.InputOffset);
				m_operationsIn .Add (a_editOp);
				OperationsOut.Add(a_editOp);
				// The op is appended to both lists and then sorted into place, since its input and
				// output positions need not match.
				m_operationsIn .Sort(Sm_inputComparer);
				OperationsOut.Sort(Sm_outputComparer);
				// przesuń offset output wszystkożernych operacji out
				int nGreater, nIndex;
				// Every op located after the new one shifts by its length change. Ops at the
				// same output offset are not shifted, because the search returns the last equal
				// index as nIndex.
				FindOutputOp(a_editOp.OutputOffset, out nIndex, out nGreater);
				for (int i = nIndex+1; i < OperationsOut.Count; i++)
					((EditOp)OperationsOut[i]).OutputOffset += a_editOp.Delta;
			}
		}

		//=========================================================================================
		/// <summary>
		/// Szuka operacji której offset output jest niewiele większy od a_editOp.OutputOffset 
		/// i modyfikuje a_editOp tak, aby zastąpić w.w. operację do wspólnego wykonania.  
		/// Ponadto procedura może modyfikować skonsumowaną operację.
		/// </summary>
		private bool MergeAfter (ref EditOp a_editOp, int a_after,
			bool a_newOp)
		{
			// A previous merge may have returned null after removing an empty op.
			if (a_editOp == null)
				return false;
			if (a_after >= OperationsOut.Count || a_after < 0)
				return false;
			EditOp editOp = null; 
			editOp = OperationsOut[a_after] as EditOp;
			// On later passes a_editOp is itself listed and may be the op at a_after, so the next
			// op is the real neighbour.
			if (editOp == a_editOp)
			{
				a_after += 1;
			}
			if (a_after >= OperationsOut.Count)
				return false;
			editOp = OperationsOut[a_after] as EditOp;
			// Distance in the view from the start of the new edit to the start of the following
			// op; the new edit reaches that op only when this is at most the number of bytes it
			// replaces.
			int moveFromBeginning = (int)(editOp.OutputOffset - a_editOp.OutputOffset);
			if (moveFromBeginning > a_editOp.InputLength)
				return false;
			else//część lub całość operacji jest uwzględniana w editOp
			{
				if (!a_newOp) 
					RemoveOperation(a_editOp);
				// The neighbour's old Delta, negated, so that after recalculation beforeDelta
				// holds the change in Delta by which later ops must shift.
				int    beforeDelta = -editOp.OutputLength + editOp.InputLength;
				// The neighbour is stretched back to start where the new edit starts; between ops,
				// view bytes map one to one onto base bytes, so the stretch covers
				// moveFromBeginning more base bytes.
				editOp.InputOffset   -= moveFromBeginning;
				editOp.InputLength   += moveFromBeginning;
				editOp.OutputOffset   = a_editOp.OutputOffset;
				// Bytes the new edit overwrites inside the neighbour's own output are cut from the
				// front of its new bytes, and any excess beyond them is added to InputLength as
				// further base bytes replaced.
				int leftToCut = a_editOp.InputLength - moveFromBeginning;
				if (leftToCut >= editOp.OutputLength)
				{
					leftToCut -= editOp.OutputLength;
					editOp.newString = null;
				}
				else
				{
					// Example: a neighbour at 20 inserting PQR and a write of abcd at 18 that
					// replaces 4 bytes give moveFromBeginning 2 and leftToCut 2, so PQR becomes R
					// and the merged op at 18 replaces base bytes 18..19 with abcdR; Delta stays
					// 3, so no later op moves.
					byte[] newString1 = new byte[editOp.newString.Length - leftToCut];
					System.Array.Copy(editOp.newString, leftToCut,
						newString1, 0, newString1.Length);
					editOp.newString = editOp.newString = newString1;
					leftToCut = 0;
				}
				editOp.InputLength   += leftToCut;

				if (editOp.newString == null || editOp.newString.Length == 0)
				{
					// The new edit starts first, so its bytes go in front of what is left of the
					// neighbour's.
					editOp.newString = a_editOp.newString;
				}
				else
				{
					//wstaw string z parametru przed istniejący
					editOp.newString = ConcatArrays(a_editOp.newString, editOp.newString);
				}
				// Clamped again because the stretched input range may now pass the end of the base
				// stream.
				if (editOp.InputOffset + editOp.InputLength > m_stream.Length)
					editOp.InputLength = (int)(m_stream.Length - editOp.InputOffset);
				editOp.CalcOutputLen();
				// Adding the new Delta leaves the change in Delta, which is applied to every op
				// after the neighbour.
				beforeDelta +=  editOp.OutputLength - editOp.InputLength;
				for (int i = a_after + 1; i < OperationsOut.Count; i++)
					((EditOp)OperationsOut[i]).OutputOffset += beforeDelta;
				// An op that neither replaces nor adds bytes is dropped, and returning null ends
				// the MergeOut loop.
				if (editOp.IsEmpty)
				{
					RemoveOperation(editOp);
					editOp = null;
				}
				a_editOp = editOp;
				return true;
			}
		}

		//=========================================================================================
		/// <summary>
		/// Szuka operacji której offset output jest niewiele mniejszy od a_editOp.OutputOffset 
		/// i modyfikuje a_editOp tak, aby zastąpić w.w. operację do wspólnego wykonania.  
		/// Ponadto procedura może modyfikować skonsumowaną operację.
		/// </summary>
		private bool MergeBefore(ref EditOp a_editOp, int a_before,
			bool a_newOp)
		{
			if (a_before >= OperationsOut.Count || a_before < 0)
			{//brak poprzednika, modyfikuj editOp
				// With no op before this position, the view up to here matches the base stream, so
				// an unset input offset equals the output offset.
				if (a_editOp.InputOffset < 0)
					a_editOp.InputOffset = a_editOp.OutputOffset;
				return false;
			}
			EditOp editOp = null; 
			editOp = OperationsOut[a_before] as EditOp;
			// On later passes the listed a_editOp may be found here, so the op before it is used.
			if (editOp == a_editOp)
			{
				a_before -= 1;
			}
			if (a_before < 0)
				return false;
			editOp = OperationsOut[a_before] as EditOp;
			// Offset of the new edit inside the preceding op's output; 0 to OutputLength inclusive
			// counts as touching, so an edit starting right at the op's end still merges with it.
			int moveFromEnd = (int)(a_editOp.OutputOffset - editOp.OutputOffset);
			//sprawdź, czy operacje wykazują część wspólną
			if (moveFromEnd < 0 || moveFromEnd > editOp.OutputLength)
			{//editOp jest niezależna od editOpBefore
				// An independent edit takes its base offset from the preceding op shifted by that
				// op's Delta; an op at output 10, input 10 that adds 3 bytes maps view offset 20
				// to 10 + 20 - 10 - 3 = 17.
				if (a_editOp.InputOffset < 0)
					a_editOp.InputOffset = editOp.InputOffset
						+ a_editOp.OutputOffset - editOp.OutputOffset - editOp.Delta;
				return false;
			}
			else//część lub całość operacji jest uwzględniana w editOp
			{
				if (!a_newOp) 
					RemoveOperation(a_editOp);
				// Same bookkeeping as in MergeAfter: the old Delta is negated now and the new
				// Delta is added below.
				int beforeDelta = -editOp.OutputLength + editOp.InputLength;
				int deltaCut;
				// Bytes the new edit replaces are cut from the preceding op's new bytes at
				// moveFromEnd; what runs past their end comes back in deltaCut and becomes extra
				// base bytes replaced. With new bytes ABCDE and a 2-byte cut at 4, ABCD is kept
				// and deltaCut is 1.
				if (a_editOp.InputLength > 0)
				{
					editOp.newString = CutPart(editOp.newString, moveFromEnd, 
						a_editOp.InputLength, out deltaCut);
					editOp.InputLength   += deltaCut;
				}
				byte[] newString = a_editOp.newString;
				if (newString != null && newString.Length > 0)
				{
					// The new bytes are spliced in at the same inner offset, so ABCD with xy at 4
					// gives ABCDxy.
					editOp.newString = Insert(editOp.newString, moveFromEnd,
						a_editOp.newString);
				}
				if (editOp.InputOffset + editOp.InputLength > m_stream.Length)
					editOp.InputLength = (int)(m_stream.Length - editOp.InputOffset);
				editOp.CalcOutputLen();
				// In the example above this gives -5 + (6 - 1) = 0, so no later op shifts.
				beforeDelta +=  editOp.OutputLength - editOp.InputLength;
				for (int i = a_before + 1; i < OperationsOut.Count; i++)
					((EditOp)OperationsOut[i]).OutputOffset += beforeDelta;
				if (editOp.IsEmpty)
				{
					RemoveOperation(editOp);
					editOp = null;
				}
				a_editOp = editOp;
				return true;
			}
		}

		//=========================================================================================
		public static byte[] ConcatArrays (params byte[][] a_arrays)
		{
			// Null entries count as empty, and the result is always a new array.
			int length = 0;
			foreach (byte[] array in a_arrays)
				if (array != null) length += array.Length;
			byte[] ret = new byte[length];
			length = 0;
			foreach (byte[] array in a_arrays)
				if (array != null)
				{
					Array.Copy(array, 0, ret, length, array.Length);
					length += array.Length;
				}
			return ret;
		}

		//=========================================================================================
		public static byte[] Insert (byte[] a_original, int a_position, byte[] a_array)
		{
			// A null array counts as empty; a position equal to the original length appends.
			if (a_position > (a_original == null ? 0 : a_original.Length))
				throw new ArgumentException("pozycja wstawiania przekracza długość tablicy źródłowej");
			if (a_position < 0)
				throw new ArgumentException("pozycja wstawiania nie może być ujemna");
			byte[] p = new byte[(a_original == null ? 0 : a_original.Length) + (a_array == null ? 0 : a_array.Length)];
			if (a_original != null)
				Array.Copy(a_original, p, a_position);
			if (a_array != null)
				Array.Copy(a_array, 0, p, a_position, a_array.Length);
			if (a_original != null)
				Array.Copy(a_original, a_position, 
					p, a_position + (a_array == null ? 0 : a_array.Length), a_original.Length - a_position);
			return p;
		}

		//=========================================================================================
		public static byte[] Remove (byte[] a_original, int a_position, int a_length)
		{
			if (a_position > (a_original == null ? 0 : a_original.Length))
				throw new ArgumentException("pozycja wstawiania przekracza długość tablicy źródłowej");
			if (a_position < 0)
				throw new ArgumentException("pozycja wstawiania nie może być ujemna");
			if (a_position + a_length > (a_original == null ? 0 : a_original.Length))
				throw new ArgumentException("pozycja wstawiania przekracza długość tablicy źródłowej");
			// A null original passes the checks only with position 0 and a length of 0 or less,
			// and then null is returned.
			if (a_original == null)
				return null;

			byte[] p = new byte[a_original.Length - a_length];
			Array.Copy(a_original, p, a_position);
			Array.Copy(a_original, a_position + a_length,
				p, a_position, a_original.Length-a_position-a_length);
			return p;
		}

		//=========================================================================================
		private static byte[] CutPart(byte[] a_old, int a_insideOffset, int a_cutLength, out int a_leftToCut)
		{
			// Removes a_cutLength bytes at a_insideOffset and reports through a_leftToCut how many
			// of them lay past the end of a_old.
			if (a_cutLength == 0)
			{
				a_leftToCut = 0;
				return a_old;
			}
			// With nothing to cut from, the whole cut is left over and null is returned.
			if (a_old == null || a_old.Length == 0)
			{
				a_leftToCut = a_cutLength;
				return null;
			}

			byte[] ret;
			int deficit = a_old.Length - a_insideOffset - a_cutLength;
			// deficit > 0 means bytes remain after the cut: length 5, offset 2, cut 2 gives 1, and
			// Remove keeps the 3 outer bytes; otherwise only the prefix before the offset survives
			// and -deficit bytes are left over.
			if (deficit > 0)
			{
				ret = Remove(a_old, a_insideOffset, a_cutLength);
				a_leftToCut = 0;
			}
			else
			{
				a_leftToCut = -deficit;
				ret = new byte[a_insideOffset];
				Array.Copy(a_old, ret, ret.Length);
			}
			return ret;
		}

		//=========================================================================================
		public void RemoveOperation(EditOp a_editOp)
		{
			// The op is found by its offsets, not by identity: in each list the entry at the index
			// returned as before is removed.
			int nIndex, nGreater;
			FindInputOp(a_editOp.InputOffset, out nIndex, out nGreater);
			if (nIndex >= 0 && nIndex < m_operationsIn.Count)
				m_operationsIn.RemoveAt(nIndex);
			FindOutputOp(a_editOp.OutputOffset, out nIndex, out nGreater);
			if (nIndex >= 0 && nIndex < OperationsOut.Count)
				OperationsOut.RemoveAt(nIndex);
		}

		//=========================================================================================
		public void FindInputOp(long a_position, out int a_before, out int a_after)
		{
			FindOp(a_position, m_operationsIn, Sm_inputComparer, out a_before, out a_after);
		}

		//=========================================================================================
		public void FindOutputOp(long a_nPosition, out int a_before, out int a_after)
		{
			FindOp(a_nPosition, OperationsOut, Sm_outputComparer, out a_before, out a_after);
		}

		//=========================================================================================
		private static void FindOp(long a_position, ArrayList a_arrayList, IComparer a_comparer,
			out int a_before, out int a_after)
		{
			// An empty list has no neighbours: before is -1 and after is 0, the insertion index.
			if (a_arrayList.Count == 0)
			{
				a_before = -1;
				a_after  = 0;
				return;
			}
			// The probe carries the position in both offsets so either comparer can use it.
			EditOp dummy = new EditOp();
			dummy.InputOffset = dummy.OutputOffset = a_position;
			int i = a_arrayList.BinarySearch(dummy, a_comparer);
			// On a match, before walks back to the first op at that offset and after forward past
			// the equal run; offsets 5, 8, 8, 12 searched at 8 give before 1 and after 3.
			if (i >= 0)
			{
				a_before = i;
				a_after = i;
				while (a_before - 1 >= 0 &&
					a_comparer.Compare (dummy, a_arrayList [a_before - 1]) == 0)
					--a_before;
				while (++a_after < a_arrayList.Count &&
					a_comparer.Compare (dummy, a_arrayList [a_after]) == 0)
					{}
			}
			else //(i < 0)
			{
				// With no match, the complement of the result is the insertion index, so before is
				// the last op with a smaller offset; searching 9 in the list above gives after 3
				// and before 2.
				a_after = ~i;
				a_before = a_after-1;
			}
		}

		//=========================================================================================
		public void Save()
		{
			// Both lengths are taken first, because SetLength on the base stream changes
			// StreamLengthIn and with it StreamLengthOut.
			m_baseProgress = 0.0;
			long inputLength = StreamLengthIn;
			long outputLength = StreamLengthOut;
			ArrayList orderedOps = PrepareSaveOps();
			double totCost = 0;
			foreach (EditOp editOp in orderedOps)
				totCost += editOp.Cost;
			// Growing first gives moves toward the end and writes past the old end room in the
			// base stream.
			if (outputLength > inputLength)
				m_stream.SetLength(outputLength);
			double performedCost = 0;
			foreach (EditOp editOp in orderedOps)
			{
				// Each op's share of the total cost; Progress combines it with m_currentOpCost
				// while the op runs.
				m_costFactor = editOp.Cost / totCost;
				m_currentOpCost = 0;
				PerformAnyEditOp(editOp);
				performedCost += editOp.Cost;
				m_baseProgress = performedCost / totCost;
			}
			m_currentOpCost = 0;
			if (outputLength < inputLength) //lepiej usunąć to, co na końcu, niż robić na początku plik krótszy
				m_stream.SetLength(outputLength);
			// The base stream now holds the edited content, so the pending edits are dropped.
			ClearChanges();
			m_baseProgress = 1.0;
		}

		//=========================================================================================
		/// <summary>
		/// Tworzy posortowaną listę operacji, która realizuje wszystkie operacje
		/// na podglądzie - przesunięcia i wstawianie danych bez nadpisywania.
		/// </summary>
		/// <returns></returns>
		public ArrayList PrepareSaveOps()
		{
			// Step one turns the input-ordered edits into a list covering the whole output, adding
			// for each gap of untouched base bytes a move op to the output offset just after the
			// previous edit. With one 3-byte insertion at base offset 10 of a 100-byte stream, the
			// list is a move of 0..10 to 0, the insertion at 10, and a move of 10..100 to 13.
			ArrayList orderedOps = new ArrayList();
			//1. Zrób listę z operacji m_operationsIn i pseudooperacji Move (przesunięcia
			//   po kawałku bez zmiany wielkości)
			long outputOffset = 0;
			long inputOffset = 0;
			ArrayList movesAndInsertions = new ArrayList();
			foreach(EditOp editOp in m_operationsIn ) 
			{
				if (editOp.InputOffset > inputOffset)
					movesAndInsertions.Add(EditOp.CreateMoveOp(inputOffset, editOp.InputOffset, outputOffset));
				inputOffset  = editOp.InputOffset + editOp.InputLength;
				outputOffset = editOp.OutputOffset + editOp.OutputLength;
				// Pure deletions add no bytes; their effect comes from the moves around them and
				// the final truncation in Save.
				if (editOp.OutputLength > 0)
					movesAndInsertions.Add(editOp);
			}
			// Move for the tail of the base stream after the last edit.
			if (StreamLengthIn > inputOffset)
				movesAndInsertions.Add(EditOp.CreateMoveOp(inputOffset, StreamLengthIn, outputOffset));

			//stwórz kopię do wykonania prześledzenia listy zależności
			//sortowana jest wg. offsetów wyjściowych
			SortedList performed = new SortedList(0);

			//2. Uporządkuj operacje i zapisz je do tablicy wykonań
			foreach (EditOp editOp in movesAndInsertions)
			{
				// AppendOperations places each op after those whose input it would overwrite,
				// tracking output offsets so no op is added twice.
				AppendOperations(movesAndInsertions, orderedOps, performed, editOp);
			} 

			return orderedOps;
		}

		//=========================================================================================
		/// <summary>
		/// Dodaje sekwencję posortowanych operacji do wykonania.  Operacje to
		/// przesunięcia i wstawienia oraz pseudooperacje move.  Sekwencja uwzględnia zależności
		/// pomiędzy operacjami - na przykład, jeżeli jakaś operacja wkleja dane, które są
		/// następnie przesuwane, sekwencja zaczyna się od przesunięcia, a 
		/// wstawianie na miejsce przesuniętych danych nie powoduje nadpisania.
		/// </summary>
		/// <param name="editOp">
		/// Aktualnie rozważana operacja (przesunięcie lub wstawianie).  Metoda sprawdza, jakie
		/// inne operacje mają część wspólną z tą operacją i dodaje je do sekwencji odpowiednio wcześnie.
		/// </param>
		private void AppendOperations(ArrayList movesAndInsertions, ArrayList orderedList,
			SortedList performed, EditOp editOp)
		{
			// Already scheduled.
			if (performed.ContainsKey(editOp.OutputOffset))
				return;
			int nBefore, nAfter;
			//sprawdz, czy jakiś move lub insert nie używa blostt wskazywanych
			//przez fileOp 
			FindOp(editOp.OutputOffset, movesAndInsertions, Sm_inputComparer, out nBefore, out nAfter);
			int nLastAfter;
			// Candidates are the ops whose base input overlaps this op's output range; the list is
			// in input order, so they run from the op found at the output start to the last op
			// whose input starts before the output end.
			FindOp(editOp.OutputOffset + editOp.OutputLength, movesAndInsertions, Sm_inputComparer, 
				out nAfter, out nLastAfter);
			if (nLastAfter >= movesAndInsertions.Count)
				nLastAfter = movesAndInsertions.Count-1;
			while (nLastAfter > 0 && ((EditOp)movesAndInsertions[nLastAfter]).InputOffset >= 
				editOp.OutputOffset + editOp.OutputLength)
				-- nLastAfter;
			
			for (int i = Math.Max(nBefore, 0); i <= nLastAfter; i++)
			{
				EditOp op = movesAndInsertions[i] as EditOp;
				// Ops with no input read nothing from the base stream, so they never need to run
				// earlier.
				if (op == editOp || op.InputLength == 0)
					continue;
				// Each such op is scheduled first, with its own dependencies before it; in the
				// example above the move of 10..100 to 13 comes before the insertion at 10, whose
				// write would otherwise overwrite base bytes 10..12 before they move.
				AppendOperations(movesAndInsertions, orderedList, performed, op);
			}
			// Checked again because a recursive call may already have scheduled an op at this
			// output offset.
			if (performed.ContainsKey(editOp.OutputOffset))
				return;
			orderedList.Add(editOp);
			performed.Add(editOp.OutputOffset, "");
		}

		//=========================================================================================
		private void PerformAnyEditOp(EditOp a_editOp)
		{
			// Ops with new bytes are written directly at their output offset; the ordering has
			// already moved away any base bytes still needed there.
			byte[] s = a_editOp.newString;
			if (s != null && s.Length > 0)
			{
				m_stream.Seek(a_editOp.OutputOffset, SeekOrigin.Begin);
				m_stream.Write(a_editOp.newString, 0, a_editOp.newString.Length);
			}
			else if (a_editOp.InputLength == a_editOp.OutputLength)
			{
				// Ops without new bytes reaching here are moves built by PrepareSaveOps, which
				// have equal lengths.
				MoveOp(a_editOp);
			}
			else
				throw new Exception("operacja ma niezerową deltę i brak nowych danych!");
		}

		//=========================================================================================
		private void MoveOp(EditOp a_op)
		{
			// jeżeli offsety wejściowy i wyjściowy są takie same, nie ma co robić
			if (a_op.InputOffset == a_op.OutputOffset)
				return;

			//optymalne rozwiązania dla małych ruchów
			byte[] moveBuffer = new byte[Math.Min(1024 * 1024, a_op.InputLength)];
			// Moves of up to 1 MiB are read whole before writing, so an overlap between source and
			// target does no harm.
			if (a_op.InputLength <= moveBuffer.Length)
			{
				m_stream.Seek (a_op.InputOffset, SeekOrigin.Begin);
				int n = 0;
				while (n < a_op.InputLength)
					n += m_stream.Read(moveBuffer, n, a_op.InputLength-n);
				m_stream.Seek (a_op.OutputOffset, SeekOrigin.Begin);
				m_stream.Write(moveBuffer, 0, n);
				return;
			}
			//różnica offsetów jest ujemna - ruch do tyłu: przesuwaj od końca
			int n1;
			// Moving toward the end: chunks are copied from the back so no source byte is
			// overwritten before it is read. For 2.5 MiB, chunks start at 1.5 MiB and then 0.5
			// MiB, n1 ends at -0.5 MiB, and the first 0.5 MiB is copied afterwards.
			if (a_op.InputOffset < a_op.OutputOffset) 
			{
				n1 = a_op.InputLength-moveBuffer.Length;
				while (n1 >= 0)
				{
					m_stream.Seek (a_op.InputOffset + n1, SeekOrigin.Begin);
					int n2 = m_stream.Read(moveBuffer, 0, moveBuffer.Length);
					m_stream.Seek (a_op.OutputOffset+n1, SeekOrigin.Begin);
					m_stream.Write(moveBuffer, 0, n2);
					n1 -= n2;
					m_currentOpCost = 1.0 - (double)(n1)/(double)(a_op.InputLength);
				}
				//przetwarzaj zapamiętaną resztę:
				int nInputLeft = moveBuffer.Length + n1;
				// Size of the front part not yet copied, which is read and written in one piece.
				if (nInputLeft > 0)
				{
					int size = nInputLeft;
					nInputLeft = 0;
					m_stream.Seek (a_op.InputOffset, SeekOrigin.Begin);
					while (nInputLeft < size)
						nInputLeft += m_stream.Read(moveBuffer, nInputLeft, size-nInputLeft);
					m_stream.Seek (a_op.OutputOffset, SeekOrigin.Begin);
					m_stream.Write(moveBuffer, 0, nInputLeft);
				}
			}
			else 
			{
				// Moving toward the start: copying front to back is enough, since each target
				// chunk lies before its source and every chunk is read before it is written.
				n1 = 0;
				while (n1 < a_op.InputLength)
				{
					int readLength = Math.Min(moveBuffer.Length, a_op.InputLength - n1);
					m_stream.Seek (a_op.InputOffset + n1, SeekOrigin.Begin);
					int n2 = m_stream.Read(moveBuffer, 0, readLength);
					m_stream.Seek (a_op.OutputOffset+n1, SeekOrigin.Begin);
					m_stream.Write(moveBuffer, 0, n2);
					n1 += n2;
					m_currentOpCost = (double)(n1) / (double)(a_op.InputLength);
				}
			}
		}

		//=========================================================================================
		public double Progress
		{
			get
			{
				// Weighted by the running op's share; a base of 0.4 with a running op of share 0.2
				// that is half done gives 0.5.
				return m_baseProgress + m_costFactor * m_currentOpCost;
			}
		}
		//=========================================================================================
		// Stream methods and properties

		//=========================================================================================
		public override void Flush()
		{
		}

		//=========================================================================================
		public override long Seek(long a_offset, SeekOrigin a_origin)
		{
			switch(a_origin)
			{
			case SeekOrigin.Begin:
				m_outPosition = a_offset;
				break;
			case SeekOrigin.End:
				m_outPosition = StreamLengthOut + a_offset;
				break;
			default:
				// SeekOrigin.Current.
				m_outPosition += a_offset;
				break;
			}
			// Positions outside the edited view are clamped, not rejected, so seeking past the end
			// lands at StreamLengthOut.
			if (m_outPosition < 0)
				m_outPosition = 0;
			else if (m_outPosition > StreamLengthOut)
				m_outPosition = StreamLengthOut;
			return m_outPosition;
		}

		//=========================================================================================
		public override long Position
		{
			get
			{
				return m_outPosition;
			}
			set
			{
				m_outPosition = value;
				if (m_outPosition < 0)
					m_outPosition = 0;
				else if (m_outPosition > StreamLengthOut)
					m_outPosition = StreamLengthOut;
			}
		}

		//=========================================================================================
		public override void SetLength(long a_value)
		{
			// Shrinking drops edits that start at or past the new end, trims the one that
			// straddles it, and then marks the base bytes after the new end as replaced by
			// nothing, so StreamLengthOut equals a_value.
			if (a_value < StreamLengthOut)
			{
				//wyrzuć operacje po a_value: przyjmi ze zmnienne a_value 
				for (int i = OperationsOut.Count-1; i >= 0; i--)
				{
					EditOp eop = OperationsOut[i] as EditOp;
					if (eop.OutputOffset >= a_value)
					{
						m_operationsIn.RemoveAt(i);
						OperationsOut.RemoveAt(i);
					}
					else
					{
						// Ops are visited from the end, so the first one ending at or before
						// a_value means all earlier ones do too.
						if (eop.OutputOffset + eop.OutputLength <= a_value)
							break;
						//wyciąć operację:
						long deficit = eop.OutputOffset + eop.OutputLength - a_value;
						// Only the new bytes before a_value are kept; an op at 90 with 20 new
						// bytes and a_value 100 keeps 10.
						byte[] s = new byte[eop.newString.Length - deficit];
						System.Array.Copy(eop.newString, s, s.Length);
						eop.newString = s;
						eop.CalcOutputLen();
					}
				}
				// przy wyciąciu należy dopisać operację ucięcia input
				if (OperationsOut.Count == 0)
				{
					// With no edits left, one op replaces everything from a_value to the end of
					// the base stream; for a 100-byte stream and a_value 60 it removes 40 bytes,
					// so Delta becomes -40 and StreamLengthOut 60.
					EditOp eop1 = new EditOp();
					eop1.InputOffset = a_value;
					eop1.OutputOffset = a_value;
					eop1.InputLength = (int)(StreamLengthIn - eop1.InputOffset);
					m_operationsIn.Add(eop1);
					OperationsOut.Add(eop1);
				}
				else
				{
					EditOp eop1 = OperationsOut[OperationsOut.Count - 1] as EditOp;
					long outEnd = eop1.OutputOffset + eop1.OutputLength;
					if (outEnd < a_value)
					{
						EditOp eop2 = new EditOp();
						eop2.OutputOffset = a_value;
						// The base offset for a_value comes from the unedited gap after the last
						// op: its input end plus the distance from its output end to a_value.
						eop2.InputOffset = eop1.InputOffset + eop1.InputLength + a_value - outEnd;
						eop2.InputLength = (int)(StreamLengthIn - eop2.InputOffset);
						m_operationsIn.Add(eop2);
						OperationsOut.Add(eop2);
					}
					else
						eop1.InputLength = (int)(StreamLengthIn - eop1.InputOffset);
				}
			}
			else if (a_value > StreamLengthOut)
			{
				// Growing the stream adds an op at the current end that inserts zero bytes up to the
				// new length.
				EditOp eop = new EditOp();
				eop.newString    = new byte[a_value - StreamLengthOut];
				eop.CalcOutputLen();
				eop.OutputOffset = StreamLengthOut;
				// Placed at the end of the base stream with InputLength 0, so no base bytes are
				// consumed.
				eop.InputOffset  = StreamLengthIn;
				m_operationsIn.Add(eop);
				OperationsOut.Add(eop);
			}
		}

		//=========================================================================================
		public override int Read(byte[] a_buffer, int a_offset, int a_count)
		{
			//zbuduj offsety:
			//start:
			int  nOutputOp;
			long inputOffset;
			int totCount = 0;
			// The buffer is filled in pieces; opLeft is the size of the previous piece and is
			// added to the counters at the top of each pass.
			long outputOffset = m_outPosition;
			int opLeft = 0;
			while (a_count > 0)
			{
				totCount    += opLeft;
				a_count     -= opLeft;
				outputOffset += opLeft;
				int afterU;
				FindOutputOp (outputOffset, out nOutputOp, out afterU);
				if (nOutputOp >= m_operationsIn.Count)
				{
					inputOffset = outputOffset + Delta;
				}
				else if (nOutputOp < 0)
				{
					// Before the first edit the view equals the base stream.
					inputOffset = outputOffset;
				}
				else 
				{
					EditOp editOp = OperationsOut [nOutputOp] as EditOp;
					int myOffset = (int)(outputOffset - editOp.OutputOffset);
					// Inside an edit's output, the bytes come from its newString.
					if (myOffset >= 0 && myOffset < editOp.OutputLength)
					{
						//editOp zawiera część danych przesyłanych do bufora - wstaw i czytaj dalej
						opLeft = Math.Min(editOp.OutputLength
							- myOffset, a_count);
						System.Array.Copy (editOp.newString, myOffset,
							a_buffer, a_offset+totCount, opLeft);
						continue;
					}
					// Past an edit's output the base offset is shifted by its Delta; a deletion of
					// 5 base bytes at 10 maps view offset 10 to 10 - 10 + 10 + 5 = 15, skipping
					// the deleted bytes.
					inputOffset = (outputOffset - editOp.OutputOffset + editOp.InputOffset) - editOp.Delta;
				}
				m_stream.Seek(inputOffset, SeekOrigin.Begin);
				// A piece taken from the base stream stops at the next op's input offset so the
				// following pass can pick up that op; a read of 0 bytes ends the loop at the end
				// of the base stream.
				if (afterU >= 0 && afterU < OperationsOut.Count)
				{
					//czytaj dane na podstawie że element nAfter ma getInputRect.Offset == offset + totCount
					long nextInputOffset = Math.Min((OperationsOut [afterU] as EditOp)
						.InputOffset, inputOffset + a_count);
					opLeft = m_stream.Read(a_buffer, a_offset + totCount, 
						(int)(nextInputOffset - inputOffset));
					if (opLeft == 0)
						break;
				}
				else
				{
					//czytaj ile wlezie do bufora
					opLeft = m_stream.Read(a_buffer, a_offset + totCount, a_count);
					if (opLeft == 0)
						break;
				}
			}
			// The position moves by the bytes actually delivered, which may be fewer than
			// requested at the end of the view.
			m_outPosition += totCount;
			return totCount;
		}

		//=========================================================================================
		public override void Write(byte[] a_buffer, int a_offset, int a_count)
		{
			// The caller's buffer is copied. A write overwrites rather than inserts: the op
			// replaces a_count bytes of the view, so writing inside existing data keeps the length
			// unchanged.
			byte[] newData = new byte[a_count];
			System.Array.Copy(a_buffer, a_offset, newData, 0, a_count);
			EditOp editOp = new EditOp();
			editOp.newString = newData;
			editOp.OutputOffset = m_outPosition;
			editOp.CalcOutputLen();
			editOp.InputLength = a_count;
			MergeOut(editOp);
			m_outPosition += a_count;
		}

		//=========================================================================================
		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return true; } }
		/// <summary>
		/// Reports the length of the edited view, not of the base stream.
		/// </summary>
		public override long Length  { get { return StreamLengthOut; } }

		protected override void Dispose(bool disposing)
		{
			// Pending edits are discarded without being saved, and the base stream is disposed
			// along with this stream.
			ClearChanges();
			if (m_stream != null)
			{
				m_stream.Dispose();
			}

			m_stream = null;
			base.Dispose(disposing);
		}

		public object Name
		{
			get
			{
				// A FileStream reports its file name; other streams get a label built from their
				// type.
				if (m_stream is FileStream)
				{
					return ((FileStream)m_stream).Name;
				} 
				return "EditableSteram:" + m_stream.GetType().ToString();
			}
		}

		/// <summary>
		/// True while any unsaved edit is listed.
		/// </summary>
		public bool IsModified { get { return OperationsOut.Count > 0; } }

		private class InputOpComparer : IComparer
		{
			public InputOpComparer() 
			{}
			public int Compare(object a_x, object a_y)
			{
				// Math.Sign turns the long difference into -1, 0 or 1, which fits the int result.
				return Math.Sign(((EditOp)a_x).InputOffset-((EditOp)a_y).InputOffset);
			}
		}
		private class OutputOpComparer : IComparer
		{
			public OutputOpComparer() 
			{}
			public int Compare(object a_x, object a_y)
			{
				return Math.Sign(((EditOp)a_x).OutputOffset-((EditOp)a_y).OutputOffset);
			}
		}

		//=========================================================================================
		public class EditOp
		{
			/// <summary>
			/// Cached length of newString; because newString is a public field, CalcOutputLen must
			/// be called after it changes.
			/// </summary>
			public int OutputLength
			{
				get
				{
					return m_outputLength;
				}
			}
			/// <summary>
			/// -1 marks an offset not yet set; MergeBefore fills a missing InputOffset from the
			/// op's output offset and its predecessor.
			/// </summary>
			private long  inputOffset    = -1;
			private long  outputOffset   = -1;
			private int   m_inputLength;
			private int   m_outputLength;
			public byte[] newString;

			public string NewString
			{
				get
				{
					// Text view of newString in the system default encoding; setting an empty
					// string clears the bytes and recalculates OutputLength.
					return newString != null ?
						System.Text.Encoding.Default.GetString(newString) : string.Empty;
				}
				set
				{
					newString = string.IsNullOrEmpty(value) ?
						null : System.Text.Encoding.Default.GetBytes(value);
					CalcOutputLen();
				}
			}

			public int Delta
			{
				get
				{
					// Positive when the edit grows the view, negative when it shrinks it.
					return m_outputLength - m_inputLength;
				}
			}

			public long Cost 
			{ 
				get 
				{ 
					// Ops with equal input and output offsets count as free, and others cost one
					// unit per output byte; Save uses this to weight progress.
					return inputOffset == outputOffset ? 0 : m_outputLength;
				}
			}

			//=========================================================================================
			public long OutputOffset
			{
				get
				{
					return outputOffset;
				}
				set
				{
					outputOffset = value;
				}
			}

			public long InputOffset
			{
				get
				{
					return inputOffset;
				}
				set
				{
					inputOffset = value;
				}
			}

			public int InputLength
			{
				get
				{
					return m_inputLength;
				}
				set
				{
					m_inputLength = value;
				}
			}

			//=========================================================================================
			public bool IsEmpty
			{
				get
				{
					// Such an op changes nothing, and the Merge methods drop it.
					return m_inputLength == 0 && OutputLength == 0;
				}
			}

			//=========================================================================================
			public static EditOp CreateMoveOp(long a_inputOffset, long a_inputEndOffset, long a_outputOffset)
			{
				EditOp moveOp;
				moveOp = new EditOp();
				moveOp.inputOffset = a_inputOffset;
				moveOp.outputOffset = a_outputOffset;
				// A move copies base bytes unchanged, so its input and output lengths are equal
				// and it has no new bytes; PerformAnyEditOp relies on this to tell moves apart.
				moveOp.m_outputLength = moveOp.m_inputLength = (int)(a_inputEndOffset-a_inputOffset);
				return moveOp;
			}

			//=========================================================================================
			public void CalcOutputLen()
			{
				m_outputLength = newString == null ? 0 : newString.Length;
			}
		}

		/// <summary>
		/// Shared stateless comparers used for sorting and binary searches.
		/// </summary>
		private static readonly InputOpComparer  Sm_inputComparer  = new InputOpComparer();
		private static readonly OutputOpComparer Sm_outputComparer = new OutputOpComparer();
	}
}
