/*
 * Runs one timed round of a conveyor tapping game. Seven susi plates and two rane tiles scroll
 * left and wrap around; each plate shows a kind taken from nextNeta, and three odai slots show the
 * kinds the player must tap. Start lays everything out from CommonItem.s and SetScale, then a
 * chain of fade, iTween and Invoke callbacks runs before Update starts scrolling and judging taps.
 * Update checks a tapped plate against odaiKind, updates score, combo, kouhun level and bonus
 * mode, and drains a 45 second gauge. When the gauge empties, the score goes to CommonItem and the
 * next scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Window opened by sceneStart. The first touch release before play begins scales it to zero,
    /// which starts the ready/go chain.
    /// </summary>
    public GameObject setumei;

    /// <summary>
    /// Pop-ups scaled in one after another by readyAnime and goAnime before gameStart runs.
    /// </summary>
    public GameObject ready;
    public GameObject go;
    /// <summary>
    /// Pause window. titleBtn and returnBtn are shown only after its opening tween completes, and
    /// hidden again as soon as it starts closing.
    /// </summary>
    public GameObject stopWin;
    public GameObject titleBtn;
    public GameObject returnBtn;

    /// <summary>
    /// Four cat objects stacked at one spot. Only one is visible at a time, chosen by
    /// SpriteRenderer alpha: catObj at kouhunLevel 0, L1 and L2 at levels 1 and 2, and B during
    /// bonus. Every direction, end and goku animator parameter is set on all four, so whichever is
    /// visible plays the same motion.
    /// </summary>
    public GameObject catObj;
    public GameObject catObjL1;
    public GameObject catObjL2;
    public GameObject catObjB;
    public GameObject fireObj;
    public GameObject kyakuObj1;
    public GameObject kyakuObj2;
    public GameObject batuObj;
    public GameObject mask;
    /// <summary>
    /// Disabled while bonus mode runs and re-enabled when it ends, alongside the bonusFlg guard in
    /// tapOtya.
    /// </summary>
    public Image otyaBtn;

    private SpriteRenderer catR;
    private SpriteRenderer catRL1;
    private SpriteRenderer catRL2;
    private SpriteRenderer catRB;

    /// <summary>
    /// Moved to local x 0 by a short tween when the gauge runs out.
    /// </summary>
    public GameObject taisyoObj;
    /// <summary>
    /// Only the three J images go into plusTimeList. The combo reward calls plusTimeAnimation(1),
    /// which selects plusTime5J.
    /// </summary>
    public GameObject plusTime10J;
    public GameObject plusTime5J;
    public GameObject plusTime3J;
    public GameObject plusTime10E;
    public GameObject plusTime5E;
    public GameObject plusTime3E;
    /// <summary>
    /// plusTimeList holds the J images at indices 0 to 2, in 10, 5, 3 order.
    /// </summary>
    private GameObject[] plusTimeList;

    /// <summary>
    /// Image currently being faded by FadeUpdate and FadeComplete. Only one target is tracked, and
    /// basePosY is the y it is returned to afterwards.
    /// </summary>
    private GameObject wkFadeTarget;
    private float basePosY;

    /// <summary>
    /// noLoopFlg is set once the end sequence begins and is never cleared, so Update does nothing
    /// after that. noTapFlg blocks Update and the pause-window buttons while a transition is
    /// running.
    /// </summary>
    private bool noLoopFlg;
    private bool noTapFlg;

    /// <summary>
    /// Set while the pause window is open. Update returns immediately and tapOtya refuses input
    /// while it is set.
    /// </summary>
    public static bool stopFlg;

    /// <summary>
    /// Becomes true in gameStart. Before that, Update handles only the release that closes setumei.
    /// </summary>
    public static bool gameStartFlg;
    private bool gameEndFlg;
    public GameObject end;

    public Text score;
    private int scoreNum;
    /// <summary>
    /// All times are Time.time seconds. stopTime adds up paused seconds for the whole round,
    /// bonusStopTime the paused seconds of the current bonus, and plusTime the seconds earned from
    /// combos.
    /// </summary>
    private float startTime;
    private float bonusStartTime;
    private float eatStartTime1;
    private float eatStartTime2;
    private float plusTime;
    private float stopTime;
    private float bonusStopTime;
    private float stopStartTime;

    /// <summary>
    /// susi holds the seven plates. susineta is indexed by kind, with 9 as the bonus kind, so it
    /// needs entries for 0 through 7 and for 9. getSara and getSaraBonus replace a plate's sprite
    /// once it is taken.
    /// </summary>
    public GameObject[] susi;
    public Sprite[] susineta;
    public GameObject[] rane;
    public Sprite getSara;
    public Sprite getSaraBonus;
    public Image bar;
    public GameObject odai;
    public GameObject[] odaiSusi;

    /// <summary>
    /// dispLeft is the x a plate or tile's right edge must pass before it is recycled. moveSpan is
    /// the distance everything moves per Update call.
    /// </summary>
    private float dispLeft;
    private float moveSpan;
    private float susiSaraSizeX;
    private float raneSizeX;
    private int level;
    /// <summary>
    /// True for ten unpaused seconds after a bonus plate is tapped. During that time every plate
    /// and odai slot is kind 0.
    /// </summary>
    private bool bonusFlg;
    /// <summary>
    /// While true, plate taps are ignored. A miss sets it for 0.5 s; reaching 30 on kouhunLevelCnt
    /// sets it until afterMuseFlg is raised.
    /// </summary>
    private bool huseikaiFlg;
    /// <summary>
    /// Counts correct non-bonus taps. At 10 and 20 the cat sprite changes; at 30 taps lock. tapOtya
    /// lowers it by 3.
    /// </summary>
    private int kouhunLevelCnt;
    private int kouhunLevel;
    private int comboCnt;
    /// <summary>
    /// bonusRandCnt is the 1-in-N chance of adding a bonus plate to each refill. bonusThroughCnt
    /// counts refills since the last bonus plate and forces one after 2 × bonusRandCnt refills.
    /// </summary>
    private int bonusRandCnt;
    private int bonusThroughCnt;
    /// <summary>
    /// Number of regular kinds (0 to n-1) dealt to plates and orders. It grows from 5 to 8 as the
    /// level rises.
    /// </summary>
    private int nowNetaKindCnt;

    /// <summary>
    /// Scratch lists that are reallocated on every use. nextNeta is the queue of kinds still to be
    /// put on recycled plates.
    /// </summary>
    List<int> wknum = new List<int>();
    List<int> nextNeta = new List<int>();
    List<int> wkKindList = new List<int>();
    /// <summary>
    /// netaKind holds the kind on each plate by susi index, with -1 once the plate has been taken.
    /// odaiKind holds the kind wanted by each of the three odai slots, with -1 while a slot is
    /// being refilled.
    /// </summary>
    int[] netaKind = new int[]{ -1, -1, -1, -1, -1, -1, -1 };
    int[] odaiKind = new int[] { -1, -1, -1 };
    private Animator catAnime;
    private Animator catAnimeL1;
    private Animator catAnimeL2;
    private Animator catAnimeB;
    private Animator kyaku1Anime;
    private Animator kyaku2Anime;
    /// <summary>
    /// Set when a customer starts its reaction. Update clears the animator bool 3 seconds after the
    /// matching eatStartTime.
    /// </summary>
    private bool bikkuriFlg1;
    private bool bikkuriFlg2;

    /// <summary>
    /// Update checks this each frame. When raised, it clears the tap lock and resets the kouhun
    /// level to 0.
    /// </summary>
    public static bool afterMuseFlg;

    /// <summary>
    /// Six x boundaries that split the row into five zones, used to pick the cat's reach direction.
    /// </summary>
    float[] fiveSprit = new float[6];

    /// <summary>
    /// chkOrder receives a random order of 0, 1 and 2 from randSeikaiChk.
    /// </summary>
    List<int>   wknumSeikai = new List<int>();
    List<int>   chkOrder = new List<int>();

    /// <summary>
    /// Resets all round state, positions every object from CommonItem.s and SetScale, fills the
    /// plates, and then hands control to sceneStart through the scene fade.
    /// </summary>
    void Start()
    {

        gameStartFlg = false;
        noTapFlg = true;
        stopFlg = false;
        noLoopFlg = false;
        bonusFlg = false;

        bikkuriFlg1 = false;
        bikkuriFlg2 = false;
        huseikaiFlg = false;

        afterMuseFlg = false;

        gameEndFlg = false;
        // Scroll step per Update call. With xScale 1 it starts at 0.03 units and rises to 0.04 and
        // 0.05 at levels 2 and 3.
        moveSpan = 0.03f * SetScale.xScale;
        dispLeft = -CommonItem.s.x / 2;
        nowNetaKindCnt = 5;
        level = 1;
        scoreNum = 0;
        catAnime = catObj.GetComponent<Animator>();
        catAnimeL1 = catObjL1.GetComponent<Animator>();
        catAnimeL2 = catObjL2.GetComponent<Animator>();
        catAnimeB = catObjB.GetComponent<Animator>();
        kyaku1Anime = kyakuObj1.GetComponent<Animator>();
        kyaku2Anime = kyakuObj2.GetComponent<Animator>();
        eatStartTime1 = 0;
        eatStartTime2 = 0;
     
        kouhunLevel = 0;
        kouhunLevelCnt = 0;
        comboCnt = 0;
        plusTime = 0;
        stopTime = 0;
        bonusStopTime = 0;
        stopStartTime = 0;
        bonusThroughCnt = 0;
        // Starting with 6 means each later refill has a 1 in 6 chance of adding a bonus plate.
        bonusRandCnt = 6;

        // The initial queue never contains a bonus plate, because firstFlg is true.
        makeNetaList(true);

        // For example, with CommonItem.s.x = 10 and xScale 1, the boundaries are -5, -3, -1, 1.5,
        // 3 and 5.
        float netaPitch = CommonItem.s.x / 5;

        fiveSprit[0] = -CommonItem.s.x / 2 + netaPitch * 0;
        fiveSprit[1] = -CommonItem.s.x / 2 + netaPitch * 1;
        fiveSprit[2] = -CommonItem.s.x / 2 + netaPitch * 2;
        // Only boundary 3 is offset, by 0.5 × xScale. This widens zone 2 (center) and narrows zone
        // 3 (right1).
        fiveSprit[3] = -CommonItem.s.x / 2 + netaPitch * 3 + 0.5f * SetScale.xScale;
        fiveSprit[4] = -CommonItem.s.x / 2 + netaPitch * 4;
        fiveSprit[5] = -CommonItem.s.x / 2 + netaPitch * 5;

        float catY = -CommonItem.s.y / 2 + 3.8f* SetScale.xScale + SetScale.objPlusY;
        Vector3 catV = catObj.transform.position;
        catV.x = 0;
        catV.y = catY;
        catObj.transform.position = catV;
        Vector3 catL1V = catObjL1.transform.position;
        catL1V.x = 0;
        catL1V.y = catY;
        catObjL1.transform.position = catL1V;
        Vector3 catL2V = catObjL2.transform.position;
        catL2V.x = 0;
        catL2V.y = catY;
        catObjL2.transform.position = catL2V;
        Vector3 catBV = catObjB.transform.position;
        catBV.x = 0;
        catBV.y = catY;
        catObjB.transform.position = catBV;
        catObj.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        catObjL1.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        catObjL2.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        catObjB.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        catR = catObj.GetComponent<SpriteRenderer>();
        catRL1 = catObjL1.GetComponent<SpriteRenderer>();
        catRL2 = catObjL2.GetComponent<SpriteRenderer>();
        catRB = catObjB.GetComponent<SpriteRenderer>();
        // The level and bonus cats start fully transparent, so only catObj shows.
        catRL1.color = new Color(255f, 255f, 255f, 0f);
        catRL2.color = new Color(255f, 255f, 255f, 0f);
        catRB.color = new Color(255f, 255f, 255f, 0f);

        Vector3 fireV = fireObj.transform.position;
        fireV.x = 0.07f * SetScale.xScale;
        fireV.y = -CommonItem.s.y / 2 + 3.43f * SetScale.xScale + SetScale.objPlusY;
        fireObj.transform.position = fireV;
        fireObj.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        // Pulsing scale loop for fireObj. The object is deactivated right afterwards and is
        // activated only while bonus mode runs.
        Hashtable fireScaleHash = new Hashtable();
        fireScaleHash.Add("x", 1.1f * SetScale.xScale);
        fireScaleHash.Add("y", 1.1f * SetScale.xScale);
        fireScaleHash.Add("loopType", iTween.LoopType.pingPong);
        fireScaleHash.Add("easeType", iTween.EaseType.linear);
        fireScaleHash.Add("time", 0.1f);
        fireScaleHash.Add("oncomplete", "CompleteHandler");
        fireScaleHash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(fireObj, fireScaleHash);
        fireObj.SetActive(false);


        Vector3 kyakuV1 = kyakuObj1.transform.position;
        float kyakuX = -CommonItem.s.x / 2;
        // Each customer is placed flush with an edge of the CommonItem.s.x span, offset by half
        // its scaled sprite width.
        kyakuV1.x = kyakuX + kyakuObj1.GetComponent<SpriteRenderer>().sprite.bounds.size.x / 2 * SetScale.xScale;
        kyakuV1.y = -CommonItem.s.y / 2 + 5.6f * SetScale.xScale + SetScale.objPlusY;
        kyakuObj1.transform.position = kyakuV1;
        Vector3 kyakuV2 = kyakuObj2.transform.position;
        float kyakuX2 = CommonItem.s.x / 2;
        kyakuV2.x = kyakuX2 - kyakuObj2.GetComponent<SpriteRenderer>().sprite.bounds.size.x / 2 * SetScale.xScale;
        kyakuV2.y = -CommonItem.s.y / 2 + 5.6f * SetScale.xScale + SetScale.objPlusY;
        kyakuObj2.transform.position = kyakuV2;
        kyakuObj1.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        kyakuObj2.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);

        // Every plate is assumed to be as wide as susi[0]. This width sets both the initial
        // spacing and the wrap spacing.
        susiSaraSizeX = susi[0].GetComponent<SpriteRenderer>().sprite.bounds.size.x * SetScale.xScale;
       
        float susiY = -CommonItem.s.y / 2 + 2.53f * SetScale.xScale + SetScale.objPlusY;

        Vector3 susiV1 = susi[0].transform.position;
        // Plate 0 starts just past the right edge, and each following plate one plate width
        // further right. This gives a gap-free row in index order, which the wrap logic in Update
        // relies on.
        susiV1.x = CommonItem.s.x / 2 + susiSaraSizeX / 2;
        susiV1.y = susiY;
        susi[0].transform.position = susiV1;

        Vector3 susiV2 = susi[1].transform.position;
        susiV2.x = susiV1.x + susiSaraSizeX;
        susiV2.y = susiY;
        susi[1].transform.position = susiV2;

        Vector3 susiV3 = susi[2].transform.position;
        susiV3.x = susiV2.x + susiSaraSizeX;
        susiV3.y = susiY;
        susi[2].transform.position = susiV3;

        Vector3 susiV4 = susi[3].transform.position;
        susiV4.x = susiV3.x + susiSaraSizeX;
        susiV4.y = susiY;
        susi[3].transform.position = susiV4;

        Vector3 susiV5 = susi[4].transform.position;
        susiV5.x = susiV4.x + susiSaraSizeX;
        susiV5.y = susiY;
        susi[4].transform.position = susiV5;

        Vector3 susiV6 = susi[5].transform.position;
        susiV6.x = susiV5.x + susiSaraSizeX;
        susiV6.y = susiY;
        susi[5].transform.position = susiV6;

        Vector3 susiV7 = susi[6].transform.position;
        susiV7.x = susiV6.x + susiSaraSizeX;
        susiV7.y = susiY;
        susi[6].transform.position = susiV7;

        // Deals one kind to each plate. With 5 kinds, plates 0 to 4 get one shuffled set, then the
        // queue empties and plates 5 and 6 take the first two of a new set.
        for (int i = 0; i < 7; i++)
        {
            susi[i].transform.localScale = new Vector2(SetScale.xScale, SetScale.xScale);
            if(nextNeta.Count > 0)
            {
                setNeta(i);
            }
            else
            {
                makeNetaList(true);
                setNeta(i);
            }
        }

        // Two lane tiles leapfrog like the plates. rane[0] starts at x 0 and rane[1] one tile
        // width past the right edge.
        raneSizeX = rane[0].GetComponent<SpriteRenderer>().sprite.bounds.size.x * SetScale.xScale;

        float raneY = -CommonItem.s.y / 2 + 2.42f * SetScale.xScale + SetScale.objPlusY;
        Vector3 raneV1 = rane[0].transform.position;
        raneV1.x = 0;
        raneV1.y = raneY;
        rane[0].transform.position = raneV1;

        Vector3 raneV2 = rane[1].transform.position;
        raneV2.x = CommonItem.s.x / 2 + raneSizeX / 2;
        raneV2.y = raneY;
        rane[1].transform.position = raneV2;

        rane[0].transform.localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        rane[1].transform.localScale = new Vector2(SetScale.xScale, SetScale.xScale);


        // odai and its three slots are positioned here. The odai pulse loop is created, but the
        // object stays hidden until gameStart.
        float odaiY = -CommonItem.s.y / 2 + 6f * SetScale.xScale + SetScale.objPlusY;
        Vector3 odaiV = odai.transform.position;
        odaiV.x = -0.6f * SetScale.xScale;
        odaiV.y = odaiY;
        odai.transform.position = odaiV;
        odai.transform.localScale = new Vector2(SetScale.xScale, SetScale.xScale);

        Hashtable odaiScaleHash = new Hashtable();
        odaiScaleHash.Add("x", 1.08f * SetScale.xScale);
        odaiScaleHash.Add("y", 1.08f * SetScale.xScale);
        odaiScaleHash.Add("loopType", iTween.LoopType.pingPong);
        odaiScaleHash.Add("easeType", iTween.EaseType.easeOutCubic);
        odaiScaleHash.Add("time", 0.4f);
        odaiScaleHash.Add("oncomplete", "CompleteHandler");
        odaiScaleHash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(odai, odaiScaleHash);
        odai.SetActive(false);

        Vector3 ods1 = odaiSusi[0].transform.position;
        ods1.x = odaiV.x - 0.28f * SetScale.xScale;
        ods1.y = odaiV.y + 0.88f * SetScale.xScale;
        odaiSusi[0].transform.position = ods1;
        // Slots start at scale zero and are invisible until dispOdaiSusi tweens them up.
        odaiSusi[0].GetComponent<Transform>().localScale = new Vector2(0, 0);
        Vector3 ods2 = odaiSusi[1].transform.position;
        ods2.x = odaiV.x + 0.8f * SetScale.xScale;
        ods2.y = odaiV.y + 0.1f * SetScale.xScale;
        odaiSusi[1].transform.position = ods2;
        odaiSusi[1].GetComponent<Transform>().localScale = new Vector2(0, 0);
        Vector3 ods3 = odaiSusi[2].transform.position;
        ods3.x = odaiV.x - 0.55f * SetScale.xScale;
        ods3.y = odaiV.y - 0.33f * SetScale.xScale;
        odaiSusi[2].transform.position = ods3;
        odaiSusi[2].GetComponent<Transform>().localScale = new Vector2(0, 0);

        Vector3 batuV = batuObj.transform.position;
        batuV.x = 0;
        batuV.y = 0;
        batuObj.transform.position = batuV;
        batuObj.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        batuObj.SetActive(false);

        mask.GetComponent<Transform>().localScale = new Vector2(SetScale.xScale, SetScale.xScale);
        mask.SetActive(false);

        // The y of plusTime10J is used as the rest position for whichever image is animated.
        plusTimeList = new GameObject[] { plusTime10J, plusTime5J, plusTime3J };
        basePosY = plusTimeList[0].transform.position.y;

        // Control resumes in sceneStart once the fade completes. Taps stay blocked until then
        // because noTapFlg is true.
        FDManager.sceneFade(sceneStart);
        
        SoundManager.Instance.PlayBGM(SoundManager.Bgm.part2);
    }

    /// <summary>
    /// Opens setumei and unblocks taps one second later, so the release that closes the window
    /// cannot come sooner.
    /// </summary>
    private void sceneStart()
    {
        
        CommonItem.openWin(setumei);
        Invoke("tapOK", 1.0f);
    }

    private void tapOK()
    {
        noTapFlg = false;
    }

    /// <summary>
    /// Rebuilds nextNeta as a random order of kinds 0 to nowNetaKindCnt-1, each exactly once.
    /// Refills after the first may add the bonus kind 9 at the end. A nowNetaKindCnt change takes
    /// effect at the next refill.
    /// </summary>
    private void makeNetaList(bool firstFlg)
    {
        wknum = new List<int>();
        nextNeta = new List<int>();
        for (int i = 0; i < nowNetaKindCnt; i++)
        {
            wknum.Add(i);
        }
        // Draws one random index at a time and removes it, so no kind repeats within a refill.
        while (wknum.Count > 0)
        {
            int randNum = Random.Range(0, wknum.Count);
            nextNeta.Add(wknum[randNum]);
            wknum.RemoveAt(randNum);
        }
        // Example with bonusRandCnt 6: a roll of 0 adds 9 and resets the streak. Otherwise the
        // streak grows, and the 12th refill without a bonus adds one anyway.
        if (!firstFlg)
        {
            int bonusRandVal = Random.Range(0, bonusRandCnt);
            if(bonusRandVal == 0)
            {
                nextNeta.Add(9);
                bonusThroughCnt = 0;
            }
            else
            {
                bonusThroughCnt++;
                if(bonusThroughCnt >= bonusRandCnt * 2)
                {
                    nextNeta.Add(9);
                    bonusThroughCnt = 0;
                }
            }
        }
    }

    /// <summary>
    /// Assigns a kind and sprite to one plate. In bonus mode every plate becomes kind 0 and the
    /// queue is not consumed. Otherwise the head of nextNeta is used, so callers must make sure the
    /// queue is not empty.
    /// </summary>
    private void setNeta(int idx)
    {
        if (bonusFlg)
        {
            netaKind[idx] = 0;
            SpriteRenderer kahenR = susi[idx].GetComponent<SpriteRenderer>();
            kahenR.sprite = susineta[0];
        }
        else
        {
            if(nextNeta[0] == 9)
            {
                // A sound plays when a bonus plate enters the conveyor.
                SoundManager.Instance.PlaySE(SoundManager.Se.se08);
            }

            netaKind[idx] = nextNeta[0];
            SpriteRenderer kahenR = susi[idx].GetComponent<SpriteRenderer>();
            kahenR.sprite = susineta[nextNeta[0]];
            nextNeta.RemoveAt(0);
        }
    }

    /// <summary>
    /// Shuffles 0 to 2 into chkOrder. When several slots want the tapped kind, as with the three
    /// kind-0 slots during bonus, the slot to clear and refill is picked at random.
    /// </summary>
    private void randSeikaiChk()
    {   
        wknumSeikai = new List<int>();
        chkOrder = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            wknumSeikai.Add(i);
        }
        while (wknumSeikai.Count > 0)
        {
            int randNum = Random.Range(0, wknumSeikai.Count);
            chkOrder.Add(wknumSeikai[randNum]);
            wknumSeikai.RemoveAt(randNum);
        }
    }

    void Update()
    {
        // Pausing, transitions and the finished state all freeze the frame here, including
        // scrolling and the gauge.
        if (noLoopFlg || noTapFlg || stopFlg)
        {
            return;
        }

        // Runs once, on the frame after the gauge empties. noLoopFlg stops all later frames, and
        // the two Invokes play the second sound and then store the score.
        if (gameEndFlg)
        {
            noLoopFlg = true;
            SoundManager.Instance.PlaySE(SoundManager.Se.se02);
            SoundManager.Instance.StopBGM();
            Invoke("endSEPlay", 0.5f);
            Invoke("afterEnd", 1.5f);
            return;
        }

        // Unlocks taps after the 30-tap lock and shows the base cat again.
        if (afterMuseFlg)
        {
            afterMuseFlg = false;
            catR.color = new Color(255f, 255f, 255f, 255f);
            catRL2.color = new Color(255f, 255f, 255f, 0f);
            kouhunLevelCnt = 0;
            kouhunLevel = 0;
            huseikaiFlg = false;
        }

        if (bonusFlg)
        {
            // Bonus time excludes paused seconds. For example, a bonus started at Time.time 100
            // with 4 paused seconds ends at 114.
            float bonusPlayTime = Time.time - bonusStartTime - bonusStopTime;
            if (bonusPlayTime >= 10)
            {
                bonusFlg = false;
                catRB.color = new Color(255f, 255f, 255f, 0f);
                // Shows the cat matching the kouhun level, since it does not change during bonus.
                if (kouhunLevel == 0)
                {
                    catR.color = new Color(255f, 255f, 255f, 255f);
                }
                else if (kouhunLevel == 1)
                {
                    catRL1.color = new Color(255f, 255f, 255f, 255f);
                }
                else if (kouhunLevel == 2)
                {
                    catRL2.color = new Color(255f, 255f, 255f, 255f);
                }
                otyaBtn.enabled = true;
                SoundManager.Instance.StopBGM();
                SoundManager.Instance.PlayBGM(SoundManager.Bgm.part2);
                fireObj.SetActive(false);
            }
        }

        GodTouches.GodPhase phase = GodTouches.GodTouch.GetPhase();
        if (phase == GodTouches.GodPhase.Began)
        {
            // The tap lock also stops the OverlapPoint lookup, so a locked tap has no effect at
            // all.
            if (huseikaiFlg)
            {
                return;
            }
            Vector2 tapPoint = Camera.main.ScreenToWorldPoint(GodTouches.GodTouch.GetPosition());

            // A tap that hits no collider does nothing.
            Collider2D col = Physics2D.OverlapPoint(tapPoint);
            if (col)
            {
                int tapTarget = 0;
                // A plate is found by comparing GameObject names, so the seven plates need
                // distinct names.
                for(int i = 0; i < 7; i++)
                {
                    if (col.gameObject.name == susi[i].gameObject.name)
                    {
                        tapTarget = i;
                        break;
                    }
                }
                // Plates that were already taken are ignored.
                if (netaKind[tapTarget] == -1)
                {
                    return;
                }
                bool isSeikai = false;
                int seikaiOdaiKbn = 0;
                randSeikaiChk();
                for (int i = 0; i < 3; i++)
                {
                    if (odaiKind[chkOrder[i]] == netaKind[tapTarget])
                    {
                        isSeikai = true;
                        seikaiOdaiKbn = chkOrder[i];
                        break;
                    }
                }

                // This sound plays for every judged tap, whether it is right or wrong.
                SoundManager.Instance.PlaySE(SoundManager.Se.se10);

                // A bonus plate counts as correct even if no order wants kind 9.
                if (isSeikai || netaKind[tapTarget] == 9)
                {
                    if (netaKind[tapTarget] == 9)
                    {
                        SoundManager.Instance.PlaySE(SoundManager.Se.se05);
                        col.gameObject.GetComponent<SpriteRenderer>().sprite = getSaraBonus;
                        bonusFlg = true;
                        catR.color = new Color(255f, 255f, 255f, 0f);
                        catRL1.color = new Color(255f, 255f, 255f, 0f);
                        catRL2.color = new Color(255f, 255f, 255f, 0f);
                        catRB.color = new Color(255f, 255f, 255f, 255f);
                        otyaBtn.enabled = false;
                        SoundManager.Instance.StopBGM();
                        SoundManager.Instance.PlayBGM(SoundManager.Bgm.part3);
                        SoundManager.Instance.PlaySE(SoundManager.Se.se07);
                        // Starts the ten-second bonus clock. Paused time from any earlier bonus is
                        // cleared.
                        bonusStartTime = Time.time;
                        bonusStopTime = 0;
                        // Sets all three orders to kind 0 for the bonus, matching the kind-0
                        // plates setNeta now deals.
                        for (int i = 0; i < 3; i++)
                        {
                            dispOdaiSusi(i);
                        }
                        fireObj.SetActive(true);
                    }
                    else
                    {
                        bool free10 = false;
                        if (!bonusFlg)
                        {
                            // Only non-bonus correct taps count. Checks for 10 and 20 move the cat
                            // up one level at a time.
                            kouhunLevelCnt++;
                            if (kouhunLevelCnt >= 10 && kouhunLevel == 0)
                            {
                                kouhunLevel = 1;
                                catR.color = new Color(255f, 255f, 255f, 0f);
                                catRL1.color = new Color(255f, 255f, 255f, 255f);
                            }
                            else if (kouhunLevelCnt >= 20 && kouhunLevel == 1)
                            {
                                kouhunLevel = 2;
                                catRL1.color = new Color(255f, 255f, 255f, 0f);
                                catRL2.color = new Color(255f, 255f, 255f, 255f);
                            }
                            // The 30th counted tap locks input and plays the muse animation. It is
                            // not scored and it resets the combo.
                            if (kouhunLevelCnt >= 30)
                            {
                                SoundManager.Instance.PlaySE(SoundManager.Se.se11);
                                huseikaiFlg = true;
                                catAnimeL2.SetBool("muse", true);
                                comboCnt = 0;
                                free10 = true;
                            }
                        }

                        float tapPosX = susi[tapTarget].transform.position.x;
                        int animeKbn = 0;
                        for (int i = 0; i < 5; i++)
                        {
                            // Finds which of the five zones holds the plate's x and raises that
                            // direction on all four cat animators. animeKbn keeps the zone for the
                            // customer reaction below.
                            if (fiveSprit[i] <= tapPosX && tapPosX < fiveSprit[i + 1])
                            {
                                switch (i)
                                {
                                    case 0:
                                        catAnime.SetBool("left2", true);
                                        catAnimeL1.SetBool("left2", true);
                                        catAnimeL2.SetBool("left2", true);
                                        catAnimeB.SetBool("left2", true);
                                        animationOff(i);
                                        break;
                                    case 1:
                                        catAnime.SetBool("left1", true);
                                        catAnimeL1.SetBool("left1", true);
                                        catAnimeL2.SetBool("left1", true);
                                        catAnimeB.SetBool("left1", true);
                                        animationOff(i);
                                        break;
                                    case 2:
                                        catAnime.SetBool("center", true);
                                        catAnimeL1.SetBool("center", true);
                                        catAnimeL2.SetBool("center", true);
                                        catAnimeB.SetBool("center", true);
                                        animationOff(i);
                                        break;
                                    case 3:
                                        catAnime.SetBool("right1", true);
                                        catAnimeL1.SetBool("right1", true);
                                        catAnimeL2.SetBool("right1", true);
                                        catAnimeB.SetBool("right1", true);
                                        animationOff(i);
                                        break;
                                    case 4:
                                        catAnime.SetBool("right2", true);
                                        catAnimeL1.SetBool("right2", true);
                                        catAnimeL2.SetBool("right2", true);
                                        catAnimeB.SetBool("right2", true);
                                        animationOff(i);
                                        break;
                                    default:
                                        break;
                                }
                                animeKbn = i;
                                break;
                            }
                        }
                        // Clears the matched slot before refilling it, so dispOdaiSusi may reuse
                        // that kind but not the kinds still in the other two slots.
                        odaiKind[seikaiOdaiKbn] = -1;
                        dispOdaiSusi(seikaiOdaiKbn);
                        col.gameObject.GetComponent<SpriteRenderer>().sprite = getSara;

                        if (!free10)
                        {
                            scoreNum++;
                            score.text = scoreNum.ToString();
                            SoundManager.Instance.PlaySE(SoundManager.Se.se04);

                            comboCnt++;
                            // Every 10th consecutive scored tap adds 5 seconds. For example,
                            // combos 10, 20 and 30 each add 5.
                            if (comboCnt % 10 == 0)
                            {
                                plusTime = plusTime + 5;
                                plusTimeAnimation(1);
                            }
                        }
                        // Zones 0 and 1 make the left customer react and zones 3 and 4 the right
                        // one. Center taps make neither react.
                        if(animeKbn == 0 || animeKbn == 1)
                        {
                            kyaku1Anime.SetBool("k1bikkuriflg", true);
                            eatStartTime1 = Time.time;
                            bikkuriFlg1 = true;
                        }
                        else if (animeKbn == 3 || animeKbn == 4)
                        {
                            kyaku2Anime.SetBool("k2bikkuriflg", true);
                            eatStartTime2 = Time.time;
                            bikkuriFlg2 = true;
                        }
                    }
                    // Marks the plate as taken so it cannot match again before it wraps.
                    netaKind[tapTarget] = -1;
                }
                else
                {
                    // A miss locks taps for 0.5 s, shows the batu and mask, and resets the combo.
                    huseikaiFlg = true;
                    Invoke("afterMissTap", 0.5f);
                    comboCnt = 0;
                    batuObj.SetActive(true);
                    mask.SetActive(true);
                    SoundManager.Instance.PlaySE(SoundManager.Se.se06);
                }
            }
        }
        else if (phase == GodTouches.GodPhase.Ended && !gameStartFlg)
        {
            // Blocks further input until gameStart, then shrinks setumei. Its completion starts
            // readyAnime.
            noTapFlg = true;
            Hashtable setShowHash = new Hashtable();
            setShowHash.Add("x", 0);
            setShowHash.Add("y", 0);
            setShowHash.Add("time", 0.3f);
            setShowHash.Add("easeType", iTween.EaseType.easeInBack);
            setShowHash.Add("oncomplete", "readyAnime");
            setShowHash.Add("oncompletetarget", this.gameObject);
            iTween.ScaleTo(setumei, setShowHash);
        }

        if (gameStartFlg == false)
        {
            return;
        }

        // Ends each customer reaction 3 seconds after it began.
        if (bikkuriFlg1 && eatStartTime1 + 3 <= Time.time)
        {
            kyaku1Anime.SetBool("k1bikkuriflg", false);
            bikkuriFlg1 = false;
        }
        if (bikkuriFlg2 && eatStartTime2 + 3 <= Time.time)
        {
            kyaku2Anime.SetBool("k2bikkuriflg", false);
            bikkuriFlg2 = false;
        }
         
        //酢飯
        int setSusiIdx = -1;
        // Moves each plate left unless its right edge has passed dispLeft. In that case the plate
        // is marked for recycling and stays still this frame.
        for (int i = 0; i < 7; i++)
        {
            Vector3 susiV = susi[i].transform.position;
            if (susiV.x + susiSaraSizeX / 2 < dispLeft)
            {
                setSusiIdx = i;
            }
            else
            {
                susiV.x = susiV.x - moveSpan;
                susi[i].transform.position = susiV;
            }
        }
        if (setSusiIdx != -1)
        {
            int moveFrom;
            // Plates wrap in index order, so a recycled plate goes right after the one with the
            // next lower index, with 0 following 6. This keeps the row gap-free.
            if (setSusiIdx == 0)
            {
                moveFrom = 6;
            }
            else
            {
                moveFrom = setSusiIdx - 1;
            }

            Vector3 vFrom = susi[moveFrom].transform.position;
            Vector3 vTo = susi[setSusiIdx].transform.position;
            vTo.x = vFrom.x + susiSaraSizeX;
            susi[setSusiIdx].transform.position = vTo;
            // The recycled plate gets the next queued kind, and the queue is refilled first if it
            // is empty.
            if (nextNeta.Count > 0)
            {
                setNeta(setSusiIdx);
            }
            else
            {
                makeNetaList(false);
                setNeta(setSusiIdx);
            }
        }

        //レーン
        int setRaneIdx = -1;
        for (int i = 0; i < 2; i++)
        {
            Vector3 raneV = rane[i].transform.position;
            if (raneV.x + raneSizeX / 2 < dispLeft)
            {
                setRaneIdx = i;
            }
            else
            {
                raneV.x = raneV.x - moveSpan;
                rane[i].transform.position = raneV;
            }
        }
        // The tile that went off the left edge is placed one tile width after the other one.
        if (setRaneIdx != -1)
        {
            int moveFrom;
            if (setRaneIdx == 0)
            {
                moveFrom = 1;
            }
            else
            {
                moveFrom = 0;
            }
            Vector3 vFrom = rane[moveFrom].transform.position;
            Vector3 vTo = rane[setRaneIdx].transform.position;
            vTo.x = vFrom.x + raneSizeX;
            rane[setRaneIdx].transform.position = vTo;
        }

        // Example: 20 s after start with no pauses and plusTime 5, playTime is 15 and the gauge
        // shows 1 − 15/45 ≈ 0.67.
        float playTime = Time.time - startTime - stopTime - plusTime;
        float gateRate = 1 - playTime / 45;
        if (gateRate <= 0)
        {
            gateRate = 0;
            // Starts the end sequence. Update handles it on the next frame, after the end
            // animations and the taisyoObj tween begin here.
            gameEndFlg = true;

            catAnime.SetBool("end", true);
            catAnimeL1.SetBool("end", true);
            catAnimeL2.SetBool("end", true);
            catAnimeB.SetBool("end", true);
            Hashtable tashiMoveHash = new Hashtable();
            tashiMoveHash.Add("x", 0f);
            tashiMoveHash.Add("time", 0.1f);
            tashiMoveHash.Add("easeType", iTween.EaseType.linear);
            tashiMoveHash.Add("oncompletetarget", this.gameObject);
            tashiMoveHash.Add("isLocal", true);
            iTween.MoveTo(taisyoObj, tashiMoveHash);
            iTween.Stop(odai, "scale");
            if (bonusFlg)
            {
                fireObj.SetActive(false);
            }

        }
        else if (gateRate > 1)
        {
            gateRate = 1;
            // This reduces to plusTime = elapsed unpaused time, which makes playTime 0. Example: 3
            // s in with plusTime 5, plusTime drops to 3, so earned time above a full gauge is
            // dropped.
            plusTime = plusTime - (plusTime - (Time.time - startTime - stopTime));
        }
        bar.fillAmount = gateRate;

        // Level timing uses unpaused elapsed time without plusTime. The else-if chain allows at
        // most one level step per frame.
        float gameTime = Time.time - startTime - stopTime;
        if (gameTime >= 10 && level == 1)
        {
            level = 2;
            nowNetaKindCnt = 6;
            moveSpan = 0.04f * SetScale.xScale;
            // bonusRandCnt grows by 3 at each level (6, 9, 12, 15, 18), so bonus plates get rarer
            // as the round goes on.
            bonusRandCnt = bonusRandCnt + 3;
        }
        else if (gameTime >= 20 && level == 2)
        {
            level = 3;
            nowNetaKindCnt = 7;
            moveSpan = 0.05f * SetScale.xScale;
            bonusRandCnt = bonusRandCnt + 3;
        }
        else if (gameTime >= 30 && level == 3)
        {
            level = 4;
            nowNetaKindCnt = 8;
            bonusRandCnt = bonusRandCnt + 3;
        }
        else if (gameTime >= 40 && level == 4)
        {
            level = 5;
            bonusRandCnt = bonusRandCnt + 3;
        }
    }

    /// <summary>
    /// Clears every direction bool except the one for animeKbn on all four cat animators, so only
    /// the zone just set stays true.
    /// </summary>
    private void animationOff(int animeKbn)
    {
        if (animeKbn != 0)
        {
            catAnime.SetBool("left2", false);
            catAnimeL1.SetBool("left2", false);
            catAnimeL2.SetBool("left2", false);
            catAnimeB.SetBool("left2", false);
        }
        if (animeKbn != 1)
        {
            catAnime.SetBool("left1", false);
            catAnimeL1.SetBool("left1", false);
            catAnimeL2.SetBool("left1", false);
            catAnimeB.SetBool("left1", false);
        }
        if (animeKbn != 2)
        {
            catAnime.SetBool("center", false);
            catAnimeL1.SetBool("center", false);
            catAnimeL2.SetBool("center", false);
            catAnimeB.SetBool("center", false);
        }
        if (animeKbn != 3)
        {
            catAnime.SetBool("right1", false);
            catAnimeL1.SetBool("right1", false);
            catAnimeL2.SetBool("right1", false);
            catAnimeB.SetBool("right1", false);
        }
        if (animeKbn != 4)
        {
            catAnime.SetBool("right2", false);
            catAnimeL1.SetBool("right2", false);
            catAnimeL2.SetBool("right2", false);
            catAnimeB.SetBool("right2", false);
        }
    }

    /// <summary>
    /// Makes the chosen image opaque, moves it up over 1.5 s, and fades it out over the same 1.5 s
    /// through fadeOut.
    /// </summary>
    private void plusTimeAnimation(int timeIdx)
    {
        plusTimeList[timeIdx].GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);

        Hashtable ptAnimeHash = new Hashtable();
        ptAnimeHash.Add("y", (Screen.height - SetScale.objMinusTopY));
        ptAnimeHash.Add("time", 1.5f);
        ptAnimeHash.Add("easeType", iTween.EaseType.linear);
        ptAnimeHash.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(plusTimeList[timeIdx], ptAnimeHash);

        // Starting another animation before the fade ends switches the shared target, so
        // FadeUpdate then drives only the newer image.
        wkFadeTarget = plusTimeList[timeIdx];
        fadeOut(1.5f);
    }

    /// <summary>
    /// Tweens a value from 1 to 0 on this object. FadeUpdate applies each step to wkFadeTarget and
    /// FadeComplete runs at the end.
    /// </summary>
    private void fadeOut(float fadeTime)
    {
        Hashtable hash = new Hashtable();
        hash.Add("from", 1f);
        hash.Add("to", 0f);
        hash.Add("time", fadeTime);
        hash.Add("onupdate", "FadeUpdate");
        hash.Add("oncomplete", "FadeComplete");
        hash.Add("oncompletetarget", this.gameObject);
        iTween.ValueTo(this.gameObject, hash);
    }

    //透明度の更新
    private void FadeUpdate(float alpha)
    {
        // Sets only the alpha of the current fade target's Image.
        wkFadeTarget.GetComponent<Image>().color = new Color(255f, 255f, 255f, alpha);   
    }

    //フェード完了後処理
    private void FadeComplete()
    {
        // Returns the faded image to basePosY so it can be animated again.
        Vector3 wkPos = wkFadeTarget.transform.position;
        wkPos.y = basePosY;
        wkFadeTarget.transform.position = wkPos;
    }

    /// <summary>
    /// Refills one odai slot. In bonus mode it is kind 0; otherwise it is a random regular kind not
    /// held by any slot. The slot is then shown growing from zero scale.
    /// </summary>
    private void dispOdaiSusi(int odaiIdx)
    {
        odaiSusi[odaiIdx].GetComponent<Transform>().localScale = new Vector2(0, 0);
        if (bonusFlg)
        {
            odaiKind[odaiIdx] = 0;
        }
        else
        {
            wkKindList = new List<int>();
            // The candidate list is never empty: nowNetaKindCnt is at least 5, and at most 3 kinds
            // are excluded.
            for (int i = 0; i < nowNetaKindCnt; i++)
            {
                bool flg = true;
                for (int j = 0; j < 3; j++)
                {
                    if(odaiKind[j] == i)
                    {
                        flg = false;
                        break;
                    }
                }
                if (flg)
                {
                    wkKindList.Add(i);
                }
            }
            int randNum = Random.Range(0, wkKindList.Count);
            odaiKind[odaiIdx] = wkKindList[randNum];
        }
        odaiSusi[odaiIdx].GetComponent<SpriteRenderer>().sprite = susineta[odaiKind[odaiIdx]];
        Hashtable odaiSusiScaleHash = new Hashtable();
        odaiSusiScaleHash.Add("x", SetScale.xScale);
        odaiSusiScaleHash.Add("y", SetScale.xScale);
        odaiSusiScaleHash.Add("time", 0.4f);
        odaiSusiScaleHash.Add("easeType", iTween.EaseType.easeOutBack);
        iTween.ScaleTo(odaiSusi[odaiIdx], odaiSusiScaleHash);
    }

    /// <summary>
    /// Runs 0.5 s after a miss to unlock taps and hide the batu and mask.
    /// </summary>
    private void afterMissTap()
    {
        huseikaiFlg = false;
        batuObj.SetActive(false);
        mask.SetActive(false);
    }

    /// <summary>
    /// Lowers kouhunLevelCnt by 3, to no less than 0, and drops the cat at most one level. Example:
    /// 21 at level 2 becomes 18, which shows L1. It has no effect during a lock, bonus, pause,
    /// before the start or after the end.
    /// </summary>
    public void tapOtya()
    {
        if(huseikaiFlg || bonusFlg || stopFlg || !gameStartFlg || gameEndFlg)
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.Se.se05);
        catAnime.SetTrigger("goku");
        catAnimeL1.SetTrigger("goku");
        catAnimeL2.SetTrigger("goku");
        catAnimeB.SetTrigger("goku");
        kouhunLevelCnt = kouhunLevelCnt - 3;
        if(kouhunLevelCnt < 0)
        {
            kouhunLevelCnt = 0;
        }
        if (kouhunLevelCnt < 20 && kouhunLevel == 2)
        {
            kouhunLevel = 1;
            catRL1.color = new Color(255f, 255f, 255f, 255f);
            catRL2.color = new Color(255f, 255f, 255f, 0f);
        }
        else if (kouhunLevelCnt < 10 && kouhunLevel == 1)
        {
            kouhunLevel = 0;
            catR.color = new Color(255f, 255f, 255f, 255f);
            catRL1.color = new Color(255f, 255f, 255f, 0f);
        }
    }

    private void endSEPlay()
    {
        SoundManager.Instance.PlaySE(SoundManager.Se.se03);
    }

    /// <summary>
    /// Reads the score from score.text, which each scored tap overwrites with scoreNum. Two seconds
    /// later it loads the next scene.
    /// </summary>
    private void afterEnd()
    {
        CommonItem.nowScore = int.Parse(score.text);
        CommonItem.rankSeniKbn = 0;
        Invoke("NextScene", 2.0f);
    }

    private void NextScene()
    {
        FDManager.nextScene(FDManager.sceneid.instshow);
    }

    /// <summary>
    /// Scales ready up over 2 s, enables its FadeNoDestroy component, and then chains to goAnime.
    /// </summary>
    private void readyAnime()
    {
        ready.SetActive(true);
        Hashtable setShowHash = new Hashtable();
        setShowHash.Add("x", 0.8);
        setShowHash.Add("y", 0.8);
        setShowHash.Add("time", 2.0f);
        setShowHash.Add("oncomplete", "goAnime");
        setShowHash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(ready, setShowHash);

        ready.GetComponent<FadeNoDestroy>().enabled = true;
    }

    /// <summary>
    /// Bounces go up to full size, then afterGo waits one more second before gameStart.
    /// </summary>
    private void goAnime()
    {
        go.SetActive(true);
        Hashtable setShowHash = new Hashtable();
        setShowHash.Add("x", 1);
        setShowHash.Add("y", 1);
        setShowHash.Add("time", 0.5f);
        setShowHash.Add("easeType", iTween.EaseType.easeOutBounce);
        setShowHash.Add("oncomplete", "afterGo");
        setShowHash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(go, setShowHash);
    }

    private void afterGo()
    {
        Invoke("gameStart", 1.0f);
    }


    /// <summary>
    /// Opens play: unblocks taps, shows odai, fills all three slots and starts the round clock.
    /// Update's timing depends on startTime being set here.
    /// </summary>
    private void gameStart()
    {
        go.SetActive(false);
        noTapFlg = false;
        gameStartFlg = true;
        odai.SetActive(true);
        dispOdaiSusi(0);
        dispOdaiSusi(1);
        dispOdaiSusi(2);
        startTime = Time.time;
    }

    /// <summary>
    /// Opens the pause window only during active, unpaused play. It records stopStartTime so
    /// tapReturn can add the paused span, and it keeps input blocked until the window finishes
    /// opening.
    /// </summary>
    public void stopTap()
    {
        if (noTapFlg || !gameStartFlg || noLoopFlg || stopFlg)
        {
            return;
        }
        noTapFlg = true;
        stopStartTime = Time.time;
        stopFlg = true;
        Pauser.Pause();
        SoundManager.Instance.PlaySE(SoundManager.Se.se00);
        stopWin.SetActive(true);
        stopWin.GetComponent<Transform>().localScale = new Vector2(0, 0);
        Hashtable setShowHash = new Hashtable();
        setShowHash.Add("x", 1);
        setShowHash.Add("y", 1);
        setShowHash.Add("time", 0.5f);
        setShowHash.Add("easeType", iTween.EaseType.easeOutBounce);
        setShowHash.Add("oncomplete", "afterOpenStopWin");
        setShowHash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(stopWin, setShowHash);
    }

    private void afterOpenStopWin()
    {
        titleBtn.SetActive(true);
        returnBtn.SetActive(true);
        noTapFlg = false;
    }

    /// <summary>
    /// Leaves for the title scene from the pause window. noTapFlg prevents a second tap from
    /// starting another transition.
    /// </summary>
    public void tapGoTitle()
    {
        if (noTapFlg || noLoopFlg)
        {
            return;
        }
        noTapFlg = true;
        SoundManager.Instance.PlaySE(SoundManager.Se.se00);
        AdMob.bannerView.Show();
        FDManager.nextScene(FDManager.sceneid.title);
    }

    /// <summary>
    /// Adds the paused span to stopTime, and to bonusStopTime if bonus mode is active, so neither
    /// clock counts the pause. Then it closes the window.
    /// </summary>
    public void tapReturn()
    {
        if (noTapFlg || noLoopFlg)
        {
            return;
        }
        noTapFlg = true;
        SoundManager.Instance.PlaySE(SoundManager.Se.se00);
        stopTime = stopTime + Time.time - stopStartTime;
        if (bonusFlg)
        {
            bonusStopTime = bonusStopTime + Time.time - stopStartTime;
        }
        Hashtable setShowHash = new Hashtable();
        setShowHash.Add("x", 0);
        setShowHash.Add("y", 0);
        setShowHash.Add("time", 0.3f);
        setShowHash.Add("easeType", iTween.EaseType.easeInBack);
        setShowHash.Add("oncomplete", "afterCloseStopWin");
        setShowHash.Add("oncompletetarget", this.gameObject);
        iTween.ScaleTo(stopWin, setShowHash);
        titleBtn.SetActive(false);
        returnBtn.SetActive(false);
    }

    /// <summary>
    /// Resumes only after the closing tween, so play restarts once the window is gone.
    /// </summary>
    private void afterCloseStopWin()
    {
        Pauser.Resume();

        stopFlg = false;
        noTapFlg = false;
    }
}
