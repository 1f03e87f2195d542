/*
 * Runs one tappable mole on the map as a frame-driven state machine: it grows in, waits a random
 * 30 to 120 seconds, squashes when tapped, then shrinks away and is destroyed. A small mole
 * accepts one tap and, if tapped, drops one rolled pear reward. A big mole counts taps until five
 * seconds after its first tap and drops a number of rolled rewards based on that count. Rewards go
 * into the player's items at once, while coroutines fly matching pear objects from the mole's
 * position. Destruction waits for child stars to clear and then releases the mole's map
 * coordinate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

 
// ぴっちゃんもぐらのスクリプト
public class FunassyiMoleAnimationManager : TransientObjectManager {
    
    /// <summary>
    /// NONE is -1 and never assigned here; START is 0, the enum's default, so a new mole begins in
    /// START without being set.
    /// </summary>
    public enum AnimState {
        NONE = -1,
        
        START,              // もぐらが登場
        TOUCH,              // 当たり判定：１回
        WAIT,               // 何もしない状態
        END,                // もぐらが消える
        WAIT_DESTROY
    }
    
    public Vector2Int m_Coord;
    public exSprite m_MoleSprite;
    public bool     m_IsBigAnimal;
    
    /// <summary>
    /// Only checked in OnTouch: a big mole with no emitter neither counts taps nor emits, but still
    /// enters TOUCH.
    /// </summary>
    public ParticleEmitter     m_Particle;  //touch effect
    
    public PearFunassyi m_PearFunassyiPrefab;

    /// <summary>
    /// Shared timer for every state; each state resets it to 0 when handing over, and OnTouch
    /// resets it on every accepted tap.
    /// </summary>
    private float m_DeltaTime;
    private AnimState m_AnimState;
    /// <summary>
    /// Drawn once in Start; a big mole sent back to WAIT waits this full time again from zero.
    /// </summary>
    private float m_RandomWait;
    private bool m_IsTouched;
    
    //フナッシーぴっちゃんもぐらの触った回数
    private float m_BigMoleTimer;
    public TextMeshHelper m_Counter;
    private int m_TouchCount;
    /// <summary>
    /// Overwritten in Start; both Lerp ends use it for the width, so only the height animates.
    /// </summary>
    private float m_MoleScale = 0.02f;
    private float m_MoleReturnTime = 1f;
    //フナッシーぴっちゃんもぐらの時間制限
    private float m_BigMoleLimit = 5.0f;
    

    void Start() {
        m_RandomWait = Random.Range( 30.0f, 120.0f );
        // A big mole is drawn three times larger and springs back five times faster after a tap.
        m_MoleScale = ( m_IsBigAnimal == true ? 0.03f : 0.01f );
        m_MoleReturnTime = ( m_IsBigAnimal == true ? 0.2f : 1.0f );
        m_BigMoleTimer = 0;
        m_TouchCount = 0;
        
        if( m_Counter != null )
            m_Counter.gameObject.SetActive(false);
    }
    
    void Update() {
        // The big mole's five-second limit only starts counting once it has been touched.
        if (m_IsBigAnimal && m_IsTouched && m_AnimState != AnimState.END && m_AnimState != AnimState.WAIT_DESTROY)
        {
            // Counts real time across TOUCH and WAIT alike; once past the limit, END is set before
            // the switch every frame, cutting short any squash in progress.
            m_BigMoleTimer += Time.deltaTime;
            //フナッシーぴっちゃんもぐらの寿命を判断する
            if (m_BigMoleTimer > m_BigMoleLimit)
            {
                m_AnimState = AnimState.END;
            }
        }
    
        switch( m_AnimState ) {
        case AnimState.START:
            StartAnimation();
            break;
        case AnimState.WAIT:
            WaitAnimation();
            break;
        case AnimState.TOUCH:
            TouchAnimation();
            break;
        case AnimState.END:
            EndAnimation();
            break;
        case AnimState.WAIT_DESTROY:
            break;
        }
    }
    
    private void StartAnimation() {
        // Grows by a fixed 0.2 per frame rather than by time, so it appears in five frames
        // whatever the frame rate.
        m_DeltaTime += 0.2f;
        
        m_MoleSprite.scale = Vector2.Lerp( new Vector2( m_MoleScale, 0 ), new Vector2( m_MoleScale, m_MoleScale ),
                                             m_DeltaTime );
        
        if( m_DeltaTime >= 1.0f ) {
        	m_DeltaTime = 0.0f;
            m_AnimState = AnimState.WAIT;
        }
    }
    
    private void WaitAnimation() {
        m_DeltaTime += Time.deltaTime * 1;
        if( m_DeltaTime >= m_RandomWait ) {
            m_DeltaTime = 0.0f;    
            m_AnimState = AnimState.END;
        }
    }
    
    private void TouchAnimation() {
        m_DeltaTime += Time.deltaTime;
        // After two seconds the tilt is cleared; a small mole then ends, and a big mole goes back
        // to waiting unless its limit has passed.
        if( m_DeltaTime >= 2.0f ) {
            m_DeltaTime = 0.0f;
            m_MoleSprite.transform.localEulerAngles = Vector3.zero;
            //フナッシーぴっちゃんもぐらパーティクル表示中フラグ
            m_AnimState = ( m_IsBigAnimal == true && m_BigMoleTimer <= m_BigMoleLimit ? AnimState.WAIT : AnimState.END );
        } else if( m_DeltaTime >= m_MoleReturnTime ) {
            // Both ends of this Lerp are the full size, so from m_MoleReturnTime on the mole is
            // simply held at full size.
            m_MoleSprite.scale = Vector2.Lerp( new Vector2( m_MoleScale, m_MoleScale ), new Vector2( m_MoleScale, m_MoleScale ),
                                                 m_DeltaTime - m_MoleReturnTime );
        } else {
            // Squashes to half height over the first tenth of a second, then holds it until the
            // return time.
            m_MoleSprite.scale = Vector2.Lerp( new Vector2( m_MoleScale, m_MoleScale ), new Vector2( m_MoleScale, m_MoleScale / 2.0f ),
                                                 m_DeltaTime * 10 );
        }
    }

    private void EndAnimation() {
            
        // The shrink finishes when the timer reaches 1, about a third of a second, but the mole is
        // only removed once it reaches 2.
        m_DeltaTime += Time.deltaTime * 3;
        // Lerp clamps its factor to 1, so the height stays at 0 while the timer runs on from 1 to
        // 2.
        m_MoleSprite.scale = Vector2.Lerp( new Vector2( m_MoleScale, m_MoleScale ), new Vector2( m_MoleScale, 0 ), m_DeltaTime );
        if ( m_DeltaTime >= 2.0f ) {
            if( m_IsBigAnimal == true ) {
                AnimalController.sInstance.DecrementFunassyiMoleCount();
                //フナッシーぴっちゃんもぐらのぴっちゃん数
                int number = Mathf.Clamp(m_TouchCount / FunassyiSettings.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO, 0, FunassyiSettings.FUNASSYIBIGMOLE_MAX_COUNT);
                // The count comes from integer division of the taps by the ratio, clamped to the
                // maximum, so taps past the last full multiple add nothing; each entry is rolled
                // separately and may differ.
                List<Pair<ItemList, int>> itemList = new List<Pair<ItemList, int>>();
                for (int i = 0; i < number; ++i)
                {
                    itemList.Add(FunassyiSettings.I.LotFunassyiBigMoleDropPearFunassyi());
                }
                //ぴっちゃんアイテムを適正数ドロップ
                //アニメーションスタート
                if(number > 0)
                {
                    // Pears fly 0.3 seconds apart per entry, but the items reach the player's
                    // stock right away in the loop below, not when the flight ends.
                    StartCoroutine(_AnyPears(itemList));
                    // Reached only when at least one reward drops, so a big mole with too few taps
                    // leaves this count unchanged.
                    FunassyiSettings.I.SetFunassyiMoleTermCount(FunassyiSettings.I.GetFunassyiMoleDayCount() + 1);
                    //ぴっちゃんを倉庫に追加
                    foreach (Pair<ItemList, int> pear in itemList)
                    {
                        // Each reward adds to its own item and to the running pear total by the
                        // same amount.
                        PlayerController.AddItemCount(pear.Key, pear.Value);
                        PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, pear.Value);
                    }
                }
            } else if( m_IsTouched == true ) {
                // A small mole rewards only if it was tapped; an untouched one that waited out its
                // time just vanishes.
                Pair<ItemList, int> resultMole = FunassyiSettings.I.LotFunassyiMoleDropPearFunassyi();
                StartCoroutine( _AutoGetPearAnimation( resultMole ) );
                FunassyiSettings.I.SetFunassyiMoleTermCount(FunassyiSettings.I.GetFunassyiMoleDayCount() + 1);
                //アイテムを増やす
                PlayerController.AddItemCount( resultMole.Key, resultMole.Value );
                PlayerController.AddItemCount( ItemList.PEARFUNASSYITOTAL, resultMole.Value );
            
                //もぐらを見れなくして出現判定時間をリセットする。
            }
            // Stamped whether or not anything dropped, so spawn timing restarts from this mole's
            // end.
            AnimalController.sInstance.m_FunassyiMoleLastSpawnTime = Time.time;
            StartCoroutine( WaitDestroy() );
            // WAIT_DESTROY does nothing in Update, so EndAnimation cannot run again while the
            // coroutine waits.
            m_AnimState = AnimState.WAIT_DESTROY;
        }
    }
    
    public override void DestoryObject(){
        Destroy(this.gameObject);
    }
    
    private void OnDestroy() {
        // Releases the map cell held by this mole whenever the object is destroyed, including
        // through DestoryObject.
        MapController.sInstance.UnregisterTransientCoords( m_Coord );
    }
    
    public void OnTouch() {
        // The big mole takes any number of taps until its limit, while the small one counts only
        // the first.
        if( m_IsBigAnimal == true ) {
            // Once touched, the timer passing the limit also makes Update move the mole to END.
            if( m_BigMoleTimer > m_BigMoleLimit )
                return;
            //フナッシーぴっちゃんもぐらが触られたとき
            if( m_Particle != null ) {
                ++m_TouchCount;
                
                // The counter grows and recolours at 10 and 20 taps.
                if( m_TouchCount > 0 ) {
                    // Size and colour follow three bands: under 10 taps, 10 to 19, and 20 or more;
                    // the 15th tap, for example, shows 15 in yellow at size 0.3.
                    m_Counter.GetComponent<TextMesh>().characterSize = (( m_TouchCount < 10 ) ? 0.2f
                        : ( m_TouchCount < 20 ) ? 0.3f : 0.4f );
                    m_Counter.Color = (( m_TouchCount < 10 ) ? Color.white
                        : ( m_TouchCount < 20 ) ? Color.yellow : new Color( 0.976f, 0.275f, 0.435f ));
                    m_Counter.SetText( m_TouchCount.ToString(  ) );
                    m_Counter.GetComponent<Animation>().Play( "Counter" );
                    m_Counter.gameObject.SetActive( true );
                }
                // Each counted tap turns emission on for 0.3 seconds.
                StartCoroutine( OneShotParticle() );
            }
        } else {
            // A small mole ignores every tap after the first, so its sprite animation is stopped
            // only once.
            if( m_IsTouched == true )
                return;
            //アニメーション停止
            m_MoleSprite.GetComponent<exSpriteAnimation>().Stop();
            // A small mole is taken off the count on its first tap; a big one only when it
            // finishes ending.
            AnimalController.sInstance.DecrementFunassyiMoleCount();
        }
        m_IsTouched = true;
        GameController.CreateExpStar( this.gameObject, ItemList.WHEAT );
        // Random.value is drawn twice: the first draw picks Funassyi01 about 10% of the time,
        // otherwise a fresh draw splits the rest, roughly 45% each for Funassyi05 and Funassyi06.
        if (Random.value > 0.9f)
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi01);
        else if (Random.value > 0.5f)
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi05);
        else
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Funassyi06);
        // Restarting the timer makes every accepted tap replay the squash from full size.
        m_DeltaTime = 0.0f;
        m_AnimState = AnimState.TOUCH;
    }

    //フナッシーぴっちゃんもぐらの１パーティクルの出現
    private IEnumerator OneShotParticle() {
        m_Particle.emit = true;
        yield return new WaitForSeconds( 0.3f);
        m_Particle.emit = false;
    }

    private IEnumerator WaitDestroy()
    {
        float deltatime = 0f;
        int count = 0;
        //すべてのパーティクルが消えたら殺す。5秒待つ
        do{
            // Each pass counts children named ExpStar(Clone), yielding a frame per match, and
            // repeats while any remain; deltatime grows by one frame's time per pass, and once it
            // reaches 5 counting stops, so the loop ends even with stars left.
            count = 0;
            deltatime += Time.deltaTime;
            if(deltatime < 5.0f)
            {
                foreach (Transform child in transform)
                {
                    if (child.name == "ExpStar(Clone)")
                    {
                        ++count;
                        yield return null;
                    }
                }
            }
        }while(count != 0);
        DestoryObject();
    }
    /// <summary>
    /// ぴっちゃんを0.3ずつずらして複数匹ドロップするように、シャッターに飛ばす.
    /// </summary>
    private IEnumerator _AnyPears(List<Pair<ItemList, int>> pears)
    {
        foreach (Pair<ItemList, int> pear in pears)
        {
            // Each entry runs as its own coroutine, so its pears keep flying while the next entry
            // starts 0.3 seconds later.
            StartCoroutine(_AutoGetPearAnimation(pear));
            yield return new WaitForSeconds(0.3f);
        }
    }
    private IEnumerator _AutoGetPearAnimation( Pair<ItemList, int> pear ) {
        //１アイテム取得
        for( int j = 0; j < pear.Value; ++ j ) {
            PearFunassyi _newPearItem = Instantiate( m_PearFunassyiPrefab );
            _newPearItem.transform.parent = GameController.sInstance.m_DropEventItemBox.transform;
            _newPearItem.transform.position = this.transform.position;
            _newPearItem.transform.localScale = Vector3.one;
            _newPearItem.gameObject.SetActive( true );
            _newPearItem.SetItem( pear.Key, pear.Value );
            _newPearItem.StartToShutterAnimation( pear );
            yield return new WaitForSeconds( 0.2f );
        }
    }
}
