/// <summary>
/// Decides whether an item may be harvested; every item except COTTON is always allowed, and cotton
/// waits for a tutorial step.
/// </summary>
public static class HarvestUtil
{
    public static bool IsHarvestEnable( ItemList item )
    {
        if( item == ItemList.COTTON )
        {
            return IsCottonUnlocked();
        }
        return true;
    }
    
    private static bool IsCottonUnlocked()
    {
        string tutorialName = "Island2_DressMaker"; //綿花畑の解放種類
        // The first map reads the saved tutorial record, the second asks TutorialController; any
        // other map keeps cotton locked.
        if( PlayerController.sInstance.IsFirstMap() )
        {
            return SaveDataManager.IsTutorialEnd( tutorialName ); //最初の吹き出しを見た後か？
        }
        else if( PlayerController.sInstance.IsSecondMap() )
        {
            return TutorialController.IsTutorialEnd( tutorialName ); //最初の吹き出しを見た後か？
        }
        return false;
    }
}
