/*
 * Contract with Await, with or without a millisecond timeout, plus Signal and SignalAll.
 */
namespace RentaRel.Framework.Threading {
	public interface ICondition {
		void Await();
		bool Await( int a_nMilliseconds );
		void Signal();
		void SignalAll();
	}
}
