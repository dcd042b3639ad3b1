/*
 * Static helpers that sort channels by number; the BmsChannel overloads only pass on the channel's
 * Number.
 */
namespace Bmsfel
{
	public sealed class BmsUtil
	{	
		private BmsUtil()
		{
		}
		
		public static bool IsWavChannel(BmsChannel channel)
		{
			return IsWavChannel(channel.Number);
		}

		/// <summary>
		/// True for 1 or any value in six 35-wide ranges from 37 to 251, which leave out 72, 108,
		/// 144, 180 and 216.
		/// </summary>
		public static bool IsWavChannel(BmsWord word) 
		{
			int val = word.Value;
			return (val == 1 ||
				37 <= val && val <= 71 ||
				73 <= val && val <= 107 || 
				109 <= val && val <= 143 || 
				145 <= val && val <= 179 || 
				181 <= val && val <= 215 || 
				217 <= val && val <= 251);
		}

		public static bool IsBmpChannel(BmsChannel channel)
		{
			return IsBmpChannel(channel.Number);
		}

		public static bool IsBmpChannel(BmsWord word)
		{
			int num = word.Value;
			return (num == 4 || num == 365
				|| num == 6 || num == 7 || num == 10);
		}
	}
}
