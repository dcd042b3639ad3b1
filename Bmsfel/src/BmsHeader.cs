using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Bmsfel
{
	/// <summary>
	/// BMS のヘッダを管理するクラスです。<br/>
	/// 関数は Hashtable の Wrapper です。
	/// <description>
	/// 巣の Hashtable を得るには self にアクセスしてください
	/// </description>
	/// <list>
	/// <item>実装上の注意</item>
	/// <item>
	/// すべての Hashtable 演算において<br/>
	/// 大文字・小文字は区別しません。内部で大文字化されて保存されます。
	/// </item>
	/// </list>
	/// </summary>
	public class BmsHeader : ICloneable, ICollection, IEnumerable
	{
		/// <summary>
		/// Every key is stored upper-cased with the current culture's rules. "title" and "TITLE"
		/// name the same entry.
		/// </summary>
		private Hashtable self;

		/// <summary>
		/// 初期容量 0、ロードファクタ                          を標準値とする HashTable の初期化
		/// </summary>
		public BmsHeader () { self = new Hashtable (); }

		/// <summary>
		/// 指定容量、1.0 のロードファクタを標準値とする HashTable の初期化
		/// </summary>
		/// <param name="capacity">容量</param>
		public BmsHeader (int capacity) { self = new Hashtable (capacity); }

		/// <summary>
		/// 指定した容量とロードファクタからハッシュテーブルを初期化
		/// </summary>
		/// <param name="capacity">容量</param>
		/// <param name="loadFactor">ロードファクタ</param>
		public BmsHeader (int capacity, float loadFactor){ self = new Hashtable (capacity, loadFactor); }

		// Hashtable のメソッドでラップ

		/// <value>
		/// BMS のヘッダ配列の要素数
		/// </value>
		public virtual int Count { get { return self.Count; } }
		
		/// <value>
		/// BMS のヘッダ配列のサイズの固定性
		/// </value>
		public virtual bool IsFixedSize { get { return self.IsFixedSize; } }
		
		/// <value>
		/// BMS のヘッダ配列の読出し専有性
		/// </value>
		public virtual bool IsReadOnly { get { return self.IsReadOnly; } }

		/// <value>
		/// BMS のヘッダ配列のスレッド安全性
		/// </value>
		public virtual bool IsSynchronized { get { return self.IsSynchronized; } }

		/// <value>
		/// BMS のヘッダ配列
		/// </value>
		public virtual ICollection Keys { get { return self.Keys; } }
		
		/// <value>
		/// BMS のヘッダ配列
		/// </value>
		public virtual ICollection Values { get { return self.Values; } }
		
		/// <value>
		/// BMS のヘッダ配列の同期アクセスのオブジェクト。<br/>
		/// なんかすごい罠とかがあるらしいので自分は使っていません。<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassSyncRootTopic.asp">リファレンス</a>
		/// </value>
		public virtual object SyncRoot { get { return self.SyncRoot; } }

		/// <value>
		/// "#LNTYPE" のデフォルト値をチェックし、適切な値に初期化する等の内部演算は存在しません。
		/// （ヘッダ配列の厳密性はここでは想定していません）
		/// </value>
		public virtual string this[string key]
		{
			// A missing key gives null. Values set through this class are always strings, so the
			// cast holds. A null key fails at ToUpper before the table is reached.
			get { return ((string)self[key.ToUpper()]); }
			// Hashtable's indexer replaces an existing entry instead of throwing. A null value is
			// stored as it is.
			set { self[key.ToUpper()] = value; }
		}


		/// <summary>
		/// 指定された要素を追加する
		/// </summary>
		/// <param name="key">要素名</param>
		/// <param name="value">要素値</param>
		public virtual void Add (string key, string value) { self.Add (key.ToUpper(), value); }

		/// <summary>
		/// すべての要素を削除する
		/// </summary>
		public virtual void Clear() { self.Clear(); }

		/// <summary>
		/// BMS のヘッダ配列の論理的に一意なコピーを返します<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassCloneTopic.asp">リファレンス</a>
		/// </summary>
		public virtual BmsHeader Clone() {
			BmsHeader newInstance = new BmsHeader();
			// Hashtable.Clone copies the entries, not the values. The values are immutable
			// strings, so adding or removing keys in the copy leaves the original as it was;
			// WriteBms relies on this.
			newInstance.self = (Hashtable)self.Clone();
			return newInstance;
		}

		/// <summary>
		/// BMS のヘッダ配列のコピーを返します ICloneable 用
		/// </summary>
		object ICloneable.Clone() { return this.Clone(); }
		
		/// <summary>
		/// 特定のキーを含むかどうかを判断します
		/// </summary>
		/// <param name="key">検索するオブジェクト</param>
		/// <returns>
		/// BMS のヘッダ配列にが指定されたオブジェクトが含まれている場合は true、
		/// それ以外の場合は false
		/// </returns>
		public virtual bool Contains (string key) { return self.Contains (key.ToUpper()); }

		/// <summary>
		/// Hashtable にが指定されたオブジェクトが含まれている場合は true、それ以外の場合は false
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassContainsKeyTopic.asp">リファレンス</a>
		/// </summary>
		/// <param name="key">検索するキー</param>
		/// <returns>
		/// BMS のヘッダ配列にが指定されたオブジェクトが含まれている場合は true、
		/// それ以外の場合は false
		/// </returns>
		public virtual bool ContainsKey (string key) { return self.ContainsKey (key.ToUpper()); }

		/// <summary>
		/// Hashtable に特定の値が存在するかどうかを判断します。<br/>
		/// 時間がかかるようです、注意してください。
		/// </summary>
		/// <param name="value">検索する値</param>
		/// <returns>
		/// BMS のヘッダ配列にが指定されたオブジェクトが含まれている場合は true、
		/// それ以外の場合は false
		/// </returns>
		public virtual bool ContainsValue (string value) { return self.ContainsValue (value); }

		/// <summary>
		/// BMS のヘッダ配列の要素を array にコピーします<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassCopyToTopic.asp">リファレンス</a>
		/// </summary>
		/// <param name="array">
		/// 要素のコピー先の配列
		/// </param>
		/// <param name="arrayIndex">
		/// コピーの最初の配列からインデックス値です。
		/// </param>
		public virtual void CopyTo (Array array, int arrayIndex) { self.CopyTo (array, arrayIndex); }
		
		/// <summary>
		/// BMS のヘッダ配列の列挙型子を返します<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassGetEnumeratorTopic.asp">リファレンス</a>
		/// </summary>
		public virtual IDictionaryEnumerator GetEnumerator() { return self.GetEnumerator(); }
		
		/// <summary>
		/// BMS のヘッダ配列の列挙型子を返します<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassGetEnumeratorTopic.asp">リファレンス</a>
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

		/// <summary>
		/// BMSのヘッダ配列のデータを取得します<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassGetObjectDataTopic.asp">リファレンス</a>
		/// </summary>
		/// <param name="info">
		/// シリアル化するオブジェクトのデータを保持します。
		/// </param>
		/// <param name="context">データの転送元および転送先を格納する構造体。
		/// </param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { self.GetObjectData(info, context); }

		/// <summary>
		/// 逆シリアル化を終了したときのイベントを実行します<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassOnDeserializationTopic.asp">リファレンス</a>
		/// </summary>
		/// <param name="sender">
		/// イベントのソース
		/// </param>
		public virtual void OnDeserialization(object sender) { self.OnDeserialization(sender); }
		
		/// <summary>
		/// Hashtable からキー (key) と値を削除します。<br/>
		/// <a
		/// href="http://msdn.microsoft.com/library/ja/default.asp?url=/library/ja/cpref/html/frlrfSystemCollectionsHashtableClassRemoveTopic.asp">リファレンス</a>
		/// </summary>
		/// <param name="key">Hastable から削除するキーかつ値
		/// </param>
		public virtual void Remove(string key) { self.Remove(key.ToUpper()); }
	}
}
