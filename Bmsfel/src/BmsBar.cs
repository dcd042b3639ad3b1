/*
 * Bar length held as an int scaled so that 384 means a ratio of 1.0, and convertible from an int,
 * a ratio or a ratio string.
 */
using System;
using System.Globalization;

namespace Bmsfel
{
	/// <summary>
	/// 小節長を4分音符の個数で表したもの
	/// 
	/// NOTE:
	/// 現在の実装では内部で384 (192 * 2 = 16分音符の48個)に比例した値として管理しています。
	/// </summary>
	public struct BmsBar
	{
		public static readonly BmsBar DEFAULT = 384;
		private int val;

		public BmsBar (int val)
			{ this.val = val; }
		
		public BmsBar (double ratio)
			{ val = DEFAULT.val; Ratio = ratio; }
	
		public BmsBar (string ratioStr)
			{ val = DEFAULT.val; Set(ratioStr); }
	
		public int Value{
			get{ return val; }
			set{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("value", value, "小節長に0以下が指定されました。");
				this.val = value;
			}
		}

		/// <summary>
		/// Ratio is val / 384; setting 0.75 stores Convert.ToInt32(288.0) = 288, and 1.5 stores
		/// 576; a zero or negative ratio throws.
		/// </summary>
		public double Ratio{
			get{ return (double)val / DEFAULT.val; }
			set{
				int tmpInt = Convert.ToInt32(DEFAULT.val * value);
				if (value <= 0)
					throw new ArgumentOutOfRangeException("value", value, "小節長に0以下が指定されました。");
				val = tmpInt;
			}
		}

		/// <summary>
		/// Parses with the invariant culture, so "0.75" is read with a dot as the decimal separator
		/// whatever the machine locale.
		/// </summary>
		public void Set(string ratioStr)
			{ Ratio = Convert.ToDouble(ratioStr, CultureInfo.InvariantCulture); }

		public void SetDefault()
			{ this.val = DEFAULT.val; }
		
		public int ToInt32()
			{ return val; }
		
		public bool IsDefault {
			get { return val == DEFAULT.val; }
		}
		public bool IsNotDefault {
			get { return !this.IsDefault; }
		}

		public static implicit operator BmsBar(int val)
			{ return new BmsBar(val); }
		public static implicit operator BmsBar(double val)
			{ return new BmsBar(val); }
	}
}
