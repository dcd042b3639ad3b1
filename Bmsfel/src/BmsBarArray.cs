/*
 * Holds a fixed run of 1000 bars that all start as BmsBar.DEFAULT, and edits it like a list whose
 * length never changes.
 */
namespace Bmsfel
{
	public class BmsBarArray
	{
		public const int LENGTH = 1000;
		public const int LAST_POSITION = 999;

		private BmsBar[] ary;

		public BmsBarArray()
		{
			ary = new BmsBar[LENGTH];
			Clear();
		}

		public BmsBar this[int index]
		{
			get
			{
				return ary[index];
			}
			set
			{
				ary[index] = value;
			}
		}
		
		/// <summary>
		/// Shifts slots nth onward right by one; the bar pushed out of the last slot is returned,
		/// not kept.
		/// </summary>
		public BmsBar InsertAt(int nth, BmsBar input)
		{
			BmsBar last = ary[LAST_POSITION];

			for(int i = LAST_POSITION; i > nth; --i)
				this[i] = this[i-1];

			ary[nth] = input;

			return last;
		}

		public BmsBar DeleteAt(int nth)
		{
			BmsBar deleteBar = ary[nth];

			for(int i = nth; i < LAST_POSITION; ++i)
				this[i] = this[i+1];
			this[LAST_POSITION] = BmsBar.DEFAULT;
		
			return deleteBar;
		}

		public void Clear()
		{
			for(int i = 0; i < LENGTH; ++i) this[i] = BmsBar.DEFAULT;
		}
		
		/// <summary>
		/// Sums Value of bars 0 to nth-1, so nth 0 gives 0.
		/// </summary>
		public int GetChannelPositionAt(int nth)
		{
			int pos = 0;
			for(int i=0; i < nth; ++i) pos += this[i].Value;
			return pos;
		}
	}
}
