// IDをアクセス可能にするするインターフェース.
// マスタデータクラスは継承支援することが可能.
public interface EL_IDMapValue<T_ID> where T_ID : System.IComparable {
	/// <summary>
	/// Returns this value's identifier; T_ID must implement System.IComparable.
	/// </summary>
	T_ID		GetID();
}
