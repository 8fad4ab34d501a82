namespace RentaRel.Framework.IO
{
	using System;
	using System.IO;

	public static class StreamReaderWriter
	{
		/// <summary>
		/// Wpisz dane ze strumienia do tablicy bajtów
		/// </summary>
		/// <param name="a_stream">Strumień do odczytania danych</param>
		/// <param name="a_data">Wypełniana tablica bajtów</param>
		/// <param name="a_size">Liczba bajtów do zapisania</param>
		/// <returns>Liczba przeczytanych bajtów</returns>
		public static int ReadToBinary(
			Stream a_stream, Byte[] a_data, int a_size)
		{	return ReadToBinary (a_stream, a_data, a_size, false);
		}


		/// <summary>
		/// Wpisz dane ze strumienia do tablicy bajtów
		/// </summary>
		/// <param name="a_stream">Strumień do odczytania danych</param>
		/// <param name="a_data">Wypełniana tablica bajtów</param>
		/// <param name="a_size">Liczba bajtów do zapisania</param>
		/// <param name="a_forceRead">True - czytaj dokładnie tyle ile sie da, false - tylko tyle ile natychmiast wczytał czytnik</param>
		/// <returns>Liczba przeczytanych bajtów</returns>
		public static int ReadToBinary(
			Stream a_stream, Byte[] a_data, int a_size, bool a_forceRead)
		{
			if (a_size > 0)
			{
				int reads = 0, capacity = 0;
				while (capacity != a_size)
				{	if (a_stream == null)
						throw new System.ArgumentNullException("a_stream");
					reads = a_stream.Read(a_data, capacity, a_size - capacity);
					if (reads == 0)
						break;
					capacity += reads;
				}
				return capacity;
			}
			return 0;
		}

		/// <summary>
		/// Wypełnia strumień danymi z bufora
		/// </summary>
		/// <param name="a_data">Bufor danych</param>
		/// <returns>Wypełniony strumień</returns>
		public static MemoryStream WriteFromBinary(byte[] a_data)
		{
			MemoryStream mm = new MemoryStream();
            mm.Write(a_data, 0, a_data.Length);
            mm.Flush();
            mm.Position = 0;
			return mm;
		}
	}
}
