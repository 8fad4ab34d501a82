using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace RentaRel.Framework.Collections
{
	/// <summary>
	/// Struktura opisująca sekcję
	/// </summary>
	public struct Section
	{
		/// <summary>
		/// Początek sekcji
		/// </summary>
		public IComparable Begin { get; set; }

		/// <summary>
		/// Koniec sekcji
		/// </summary>
		public IComparable End { get; set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_begin"></param>
		/// <param name="a_end"></param>
		[System.Diagnostics.DebuggerStepThrough]
		public Section(IComparable a_begin, IComparable a_end)
			: this()
		{
			Begin = a_begin;
			End = a_end;
		}

		/// <summary>
		/// Summing the parts makes (a,b) and (b,a) hash alike. This is still consistent with
		/// Equals, which compares the parts pairwise.
		/// </summary>
		public override int GetHashCode()
		{
			int capacity = 0;
 
			if (Begin != null)
			{
				capacity += Begin.GetHashCode();
			}

			if (End != null)
			{
				capacity += End.GetHashCode();
			}

			return capacity;
		}

		public override bool Equals(object a_value)
		{
			if (a_value is Section)
			{
				Section secOther = (Section)a_value;

				// object.Equals also handles a null Begin or End.
				return object.Equals(Begin, secOther.Begin) && object.Equals(End, secOther.End);
			}

			return false;
		}

		public static bool operator ==(Section a_first, Section a_second)
		{
			return a_first.Equals(a_second);
		}

		public static bool operator !=(Section a_first, Section a_second)
		{
			return !(a_first == a_second);
		}
	}

	/// <summary>
	/// Chodzik po sekcjach w mapie sekcji
	/// </summary>
	class SectionWalker
	{
		public SectionWalker(List<Section> a_arl)
		{
			m_arl = a_arl;
			Reset();
		}

		public void Reset()
		{
			m_it = m_arl.GetEnumerator();
			// Starts at -1, so after the first GetNext the position is 0, the index of that
			// section in the list.
			m_position = -1;
		}

		public bool GetNext(out Section a_sec)
		{
			if (m_it.MoveNext())
			{
				a_sec = m_it.Current;
				m_position++;
				return true;
			}

			a_sec = new Section(null, null);

			return false;
		}

		public int GetPosition()
		{
			return m_position;
		}

		private int m_position;

		private List<Section> m_arl;

		private List<Section>.Enumerator m_it;
	}

	/// <summary>
	/// Mapa sekcji
	/// Jest mapą, ponieważ każdy jej element w przestrzeni sekcji: należy do sekcji lub nie należy.
	/// (każdy jej element "mapowany" jest na tak (należy do sekcji) lub nie (nie należących do sekcji ) 
	/// Sekcja musi mieć zdefiniowany początek i koniec. Elementy tej samej sekcji nie musza być elementami przestrzeni ciągłej.
	/// (do sekcji o początku 1 i końcu 10 mogą należec elementy 1,5,9,10)
	/// </summary>
	public class SectionMap : IEnumerable<Section>
	{
		/// <summary>
		/// Dodaje sekcję, łącząc ją z sekcjami, z którymi się pokrywa.
		/// </summary>
		/// <param name="a_sec"></param>
		public void AddSection(Section a_sec)
		{
			// A reversed section is ignored. A null Begin throws NullReferenceException.
			if (a_sec.Begin.CompareTo(a_sec.End) > 0)
			{
				return;
			}

			// The list stays sorted by Begin with no two sections overlapping, and touching ends
			// count as overlap. The list is changed only just before returning, after the walker's
			// enumerator is no longer used.
			SectionWalker secWalker = new SectionWalker(m_listSections);

			Section sec;

			if (!secWalker.GetNext(out sec))
			{
				m_listSections.Add(a_sec);
				return;
			}

			// The new section ends before the first one starts, so it goes to the front.
			if (a_sec.End.CompareTo(sec.Begin) < 0)
			{
				m_listSections.Insert(0, a_sec);
				return;
			}

			do
			{
				if (MachesSection(a_sec, sec))
				{
					int nRemoveCount = 0;

					int nMachedSectionPos = secWalker.GetPosition();

					Section secNew = JoinMachesSection(a_sec, sec);

					// Keeps absorbing following sections while they overlap the growing union. For
					// example, with [1-3],[5-7],[9-12], adding [2-6] yields [1-7],[9-12].
					while (secWalker.GetNext(out sec) && MachesSection(secNew, sec))
					{
						nRemoveCount++;

						secNew = JoinMachesSection(secNew, sec);
					}

					// Removes from the highest index down, so nMachedSectionPos and the remaining
					// indices stay valid.
					while (nRemoveCount > 0)
					{
						m_listSections.RemoveAt(nMachedSectionPos + nRemoveCount);

						nRemoveCount--;
					}

					m_listSections[nMachedSectionPos] = secNew;

					return;
				}

				// Not overlapping and starting before sec ends means the new section ends before
				// sec begins, so inserting at sec's position keeps the order.
				if (a_sec.Begin.CompareTo(sec.End) < 0)
				{
					m_listSections.Insert(secWalker.GetPosition(), a_sec);
					return;
				}
			}
			while (secWalker.GetNext(out sec));

			m_listSections.Add(a_sec);
		}

		/// <summary>
		/// czyścimy wszystkie przedziały
		/// </summary>
		public void Clear()
		{
			m_listSections.Clear();
		}

		/// <summary>
		/// Sprawdza, czy badany przedział przecina się z którymś z obecnych przedziałów
		/// </summary>
		/// <param name="a_sec"></param>
		/// <returns></returns>
		public bool IncludeSectionPart(Section a_sec)
		{
			SectionWalker secWalker = new SectionWalker(m_listSections);

			Section sec;

			if (!secWalker.GetNext(out sec))
			{
				return false;
			}

			// tzn. że nowy przedział nie przekracza obecnych
			if (a_sec.End.CompareTo(sec.Begin) < 0)
			{
				return false;
			}

			do
			{
				// Touching endpoints count as intersecting, as in AddSection.
				if (MachesSection(a_sec, sec))
				{
					return true;
				}

				// tzn. że nowy przedział nie przekracza obecnych
				if (a_sec.Begin.CompareTo(sec.End) < 0)
				{
					return false;
				}
			}
			while (secWalker.GetNext(out sec));

			return false;
		}

		public int Count
		{
			get
			{
				return m_listSections.Count;
			}
		}

		#region Helpers

		private static bool MachesSection(Section a_first, Section a_second)
		{
			// Closed-interval overlap test: [1-5] and [5-8] match, while [1-4] and [5-8] do not.
			if (a_second.Begin.CompareTo(a_first.End) <= 0 && a_first.Begin.CompareTo(a_second.End) <= 0)
			{
				return true;
			}

			return false;
		}

		private static Section JoinMachesSection(Section a_first, Section a_second)
		{
			// The union takes the smaller Begin and the larger End.
			return new Section()
				{
					Begin =
						a_first.Begin.CompareTo(a_second.Begin) <= 0
							? a_first.Begin
							: a_second.Begin,
					End =
						a_first.End.CompareTo(a_second.End) <= 0
							? a_second.End
							: a_first.End
				};
		}

		public string PrintSections()
		{
			// Assumes roughly 10 characters per line; this only affects the initial capacity.
			StringBuilder sb = new StringBuilder(m_listSections.Count * 10);

			foreach (Section sec in m_listSections)
			{
				sb.AppendFormat("[{0} - {1}]\r\n", sec.Begin, sec.End);
			}

			return sb.ToString();
		}

		#endregion

		#region Containtment data

		List<Section> m_listSections = new List<Section>();

		#endregion

		public IEnumerator<Section> GetEnumerator()
		{
			return m_listSections.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_listSections.GetEnumerator();
		}
	}
}
