/*
 * Holds the per-customer cat settings, including rarity, line genres with percentages, coin rate
 * range, gift rates, gender, equipped accessories and per-part visibility and colour. GetParam
 * finds a row by customer ID through a lazily built dictionary. GetIndex maps a part slot number
 * to a colour-part enum. NyanCoinRateParam supplies a random rate between its min and max each
 * time Lot is read.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serialized range whose Lot getter draws a rate. Nothing here checks that min is not above max.
/// </summary>
[System.Serializable]
public class NyanCoinRateParam{
    public float min;
    public float max;

    public NyanCoinRateParam(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
    //ナンキャットゲットの率
    public float Lot{
        // Makes a new draw on every read, so two reads in a row usually differ. The float overload
        // of Random.Range can return either end of the range.
        get{
            return UnityEngine.Random.Range(min, max);
        }
    }
}
public class CustomerCatSetting : DataClassBase
{
    #region define
    /// <summary>
    /// These counts size the arrays in InnerClass. SERIF_COUNT is not used in this class.
    /// </summary>
    static int SERIF_COUNT = 2;
    static int EQUIP_ACCESSORY_COUNT = 3;
    static int PARTS_COUNT = 16;
    /// <summary>
    /// Maps slot numbers 0 to 15 to colour parts, which covers every index of the PARTS_COUNT-sized
    /// arrays. For example, 9 gives TORA_BACK. Any other value, such as -1 or 16, falls through to
    /// BASE, the same part as index 0.
    /// </summary>
    public static Customer.COLOR_PARTS GetIndex(int index){
        if(index == 0){
            return Customer.COLOR_PARTS.BASE;
        }
        else if(index == 1){
            return Customer.COLOR_PARTS.EYE;
        }
        else if(index == 2){
            return Customer.COLOR_PARTS.ARM_R;
        }
        else if(index == 3){
            return Customer.COLOR_PARTS.LEG_R;
        }
        else if(index == 4){
            return Customer.COLOR_PARTS.TAIL_BASE;
        }
        else if(index == 5){
            return Customer.COLOR_PARTS.SABI_LEFT;
        }
        else if(index == 6){
            return Customer.COLOR_PARTS.EAR_RIGHT;
        }
        else if(index == 7){
            return Customer.COLOR_PARTS.CHEEKS_RIGHT;
        }
        else if(index == 8){
            return Customer.COLOR_PARTS.HACHI;
        }
        else if(index == 9){
            return Customer.COLOR_PARTS.TORA_BACK;
        }
        else if(index == 10){
            return Customer.COLOR_PARTS.TORA_HEAD;
        }
        else if(index == 11){
            return Customer.COLOR_PARTS.TORA_TAIL_1;
        }
        else if(index == 12){
            return Customer.COLOR_PARTS.BODY_2_BASE;
        }
        else if(index == 13){
            return Customer.COLOR_PARTS.BACK_SPECK_1;
        }
        else if(index == 14){
            return Customer.COLOR_PARTS.BACK_SPECK_2;
        }
        else if(index == 15){
            return Customer.COLOR_PARTS.LEG_FRONT;
        }
        return Customer.COLOR_PARTS.BASE;
    }
    #endregion define

    #region member

    [SerializeField]
    InnerClass[] m_Param;

    /// <summary>
    /// Starts as an empty dictionary rather than null, so GetParam also checks Count == 0 to decide
    /// when to build. If m_Param is empty, the cache stays empty and the rebuild check runs again
    /// on every call.
    /// </summary>
    Dictionary<int,InnerClass> m_CachedParam = new Dictionary<int, InnerClass>();
    #endregion member

    #region property

    public InnerClass[] Param{
        get{
            return m_Param;
        }
    }
    #endregion property
    /// <summary>
    /// Fills the cache from m_Param, keyed by the int value of each CustomerId. A duplicate
    /// CustomerId throws from Add, and an unknown ID throws KeyNotFoundException. After the first
    /// build, changes to m_Param are not seen here.
    /// </summary>
    public InnerClass GetParam(Customer.CUSTOMER_ID customerId)
    {
        if (m_CachedParam == null || m_CachedParam.Count == 0){
            m_CachedParam = new Dictionary<int, InnerClass>();
            foreach (var _inner in m_Param){
                m_CachedParam.Add((int)_inner.CustomerId, _inner);
            }
        }
        return m_CachedParam[(int)customerId];
    }
    #region inner_class

    [System.Serializable]
    public class InnerClass
    {
        /// <summary> 自身のID </summary>
        [SerializeField]
        int m_Id = -1;
        /// <summary> 自身のID </summary>
        /// <value> 自身のID </value>
        public int Id{
            get{ return this.m_Id;}
            set{ this.m_Id = value;}
        }
        /// <summary> 自身のカスタマーID </summary>
        [SerializeField]
        Customer.CUSTOMER_ID m_CustomerId;
        /// <summary> 自身のカスタマーID </summary>
        /// <value> 自身のカスタマーID </value>
        public Customer.CUSTOMER_ID CustomerId{
            get{ return this.m_CustomerId;}
            set{ this.m_CustomerId = value;}
        }
        /// <summary> 自身のレア度 </summary>
        [SerializeField]
        Customer.RARITY m_Rarity = Customer.RARITY.NONE;
        /// <summary> 自身のレア度 </summary>
        /// <value> 自身のレア度 </value>
        public Customer.RARITY Rarity{
            get{ return this.m_Rarity;}
            set{ this.m_Rarity = value;}
        }
        /// <summary> セリフのジャンル(イベントが発生した時に使われる)</summary>
        [SerializeField]
        List<Customer.SERIF_GENRE> m_SerifGenreMain = new List<Customer.SERIF_GENRE>();
        /// <summary>
        /// セリフのジャンル(イベントが発生した時に使われる)
        /// </summary>
        public List<Customer.SERIF_GENRE> SerifGenre
        {
            get { return this.m_SerifGenreMain; }
            set { this.m_SerifGenreMain = value; }
        }
        /// <summary>
        /// 発生するセリフの割合
        /// </summary>
        [SerializeField]
        List<int> m_SerifGenrePercent = new List<int>();
        /// <summary>
        /// 発生するセリフの割合
        /// </summary>
        public List<int> SerifGenrePercent
        {
            get { return this.m_SerifGenrePercent; }
            set { this.m_SerifGenrePercent = value; }
        }

        [SerializeField]
        NyanCoinRateParam m_NyanCoinRate;
        /// <summary>
        /// にゃんコイン生成テーブル.
        /// </summary>
        public NyanCoinRateParam NyanCoinRate
        {
            // The rate is drawn by reading Lot on this object. Each read gives a fresh value from
            // min to max.
            get { return m_NyanCoinRate; }
            set { m_NyanCoinRate = value; }
        }
        /// <summary>
        /// 猫から人に行う「気まぐれプレゼント」の情報
        /// </summary>
        [SerializeField]
        List<SpecialPresentRateParam.InnerClass> m_SpecialPresentRate = new List<SpecialPresentRateParam.InnerClass>();
        /// <summary>
        /// 猫から人に行う「気まぐれプレゼント」の情報
        /// </summary>
        public List<SpecialPresentRateParam.InnerClass> SpecialPresentRate
        {
            // Holds rows of SpecialPresentRateParam.InnerClass, so its meaning comes from that
            // class.
            get { return m_SpecialPresentRate; }
            set { m_SpecialPresentRate = value; }
        }
        /// <summary>
        /// ようこそ「猫の命名書」へ
        /// </summary>
        [SerializeField]
        string m_WelcomeMessageKey;
        /// <summary>
        /// ようこそ「猫の命名書」へ
        /// </summary>
        public string WelcomeMessageKey
        {
            get { return this.m_WelcomeMessageKey; }
            set { this.m_WelcomeMessageKey = value; }
        }

        /// <summary> 性別 </summary>
        [SerializeField]
        bool m_Male = true;
        /// <summary> 性別 </summary>
        /// <value> 性別 </value>
        public bool Male{
            get{ return this.m_Male;}
            set{ this.m_Male = value;}
        }
        /// <summary> 装備している装飾品ID </summary>
        [SerializeField]
        string[] m_EquipAccessroy = new string[EQUIP_ACCESSORY_COUNT];
        /// <summary> 装備している装飾品ID </summary>
        /// <value> 装備している装飾品ID </value>
        public string[] EquipAccessroy{
            // The initializer sizes this array to EQUIP_ACCESSORY_COUNT (3), matching
            // ShopEquipTextureName and ShopEquipTexturePosition. The setter accepts an array of
            // any length.
            get{ return this.m_EquipAccessroy;}
            set{ this.m_EquipAccessroy = value;}
        }
        /// <summary> パーツの表示情報 </summary>
        [SerializeField]
        bool[] m_EnableParts = new bool[PARTS_COUNT];
        /// <summary> パーツの表示情報 </summary>
        /// <value> パーツの表示情報 </value>
        public bool[] EnableParts{
            // Sized to PARTS_COUNT (16), like PartsColor. The setter does not enforce that length.
            get{ return this.m_EnableParts;}
            set{ this.m_EnableParts = value;}
        }
        /// <summary> パーツの色情報 </summary>
        [SerializeField]
        Color[] m_PartsColor = new Color[PARTS_COUNT];
        /// <summary> パーツの色情報 </summary>
        /// <value> パーツの色情報 </value>
        public Color[] PartsColor{
            get{ return this.m_PartsColor;}
            set{ this.m_PartsColor = value;}
        }

        /// <summary> ショップで表示する装備装飾品のテクスチャ名 </summary>
        [SerializeField]
        string[] m_ShopEquipTextureName = new string[EQUIP_ACCESSORY_COUNT];
        /// <summary> ショップで表示する装備装飾品のテクスチャ名 </summary>
        /// <value> ショップで表示する装備装飾品のテクスチャ名 </value>
        public string[] ShopEquipTextureName{
            get{ return this.m_ShopEquipTextureName;}
            set{ this.m_ShopEquipTextureName = value;}
        }
        /// <summary> ショップで表示する装備装飾品のテクスチャの座標 </summary>
        [SerializeField]
        Vector3[] m_ShopEquipTexturePosition = new Vector3[EQUIP_ACCESSORY_COUNT];
        /// <summary> ショップで表示する装備装飾品のテクスチャの座標 </summary>
        /// <value> ショップで表示する装備装飾品のテクスチャの座標 </value>
        public Vector3[] ShopEquipTexturePosition{
            get{ return this.m_ShopEquipTexturePosition;}
            set{ this.m_ShopEquipTexturePosition = value;}
        }
    }
    #endregion inner_class
}
