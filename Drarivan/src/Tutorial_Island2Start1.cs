/*
 * Tutorial step sequence whose enum names match its public step methods. Each step saves progress,
 * then either shows a numbered cat or merchant speech or, in ADDCATCOIN, grants coins and advances
 * at once.
 */
using UnityEngine;

public class Tutorial_Island2Start1 : TutorialBase2<Tutorial_Island2Start1>
{
	public enum StateList
	{
		SPEECH57,
		AKINDOSPEECH48,
		AKINDOSPEECH49,
		AKINDOSPEECH50,
		ADDCATCOIN,
		SPEECH58,
	};
	
	public static Tutorial_Island2Start1 sInstance;

	public	void SPEECH57()	//［ネコ］で空島計画を再開だとー
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 57,0f,true);
	}
	public	void AKINDOSPEECH48()	//［アキンド］は、はい。
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 48,0f,true);
	}
	public	void AKINDOSPEECH49()	//［アキンド］空島ではいろいろな材料や、お宝が手に入ります。
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 49,0f,true);
	}
	public	void AKINDOSPEECH50()	//［アキンド］空島にマメを送りたいお客様が来られるのを待ちましょう。
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 50,0f,true);
	}
	public	void ADDCATCOIN()	//ネココインをお渡しする。
	{
		SaveProgress();
		// Coins are granted only when the player holds none, so replaying this step with 1 coin or
		// more gives nothing. The 100 coins go to both the real balance and the displayed balance.
		if(PlayerController.GetCatCoin()==0)
		{
			PlayerController.AddCatCoin(100, "tutorial");
			PlayerController.AddDisplayCatCoin(100, true);
		}
		NextTutorial();
	}
	public	void SPEECH58()	//［ネコ］コインの数はポケットの　下　だよー
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 58,0f,true);
	}
	
	
		void  Update ()
	{
		base.Update();
		
		// The static instance is set on the first Update, not in Awake, so it stays null until
		// this object has updated once.
		if(sInstance==null)sInstance = this;
	}
}
