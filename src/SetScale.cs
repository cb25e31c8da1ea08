/*
 * Start scales a background sprite so its width fills the main orthographic view, places it and
 * back2 vertically, and publishes the view size and notch offsets in static fields that other
 * scripts can read after it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetScale : MonoBehaviour {

	// 画面と画像のサイズを合わせる大きさ
	public static float xScale;

    public GameObject back2;

    //　ステータスバー分下げる数値
    public static float objPlusY;
    public static float objMinusTopY;

    //　ゲーム内world縦幅
    public static float worldHight;

    // Use this for initialization
    void Start () {

		SpriteRenderer mySR = GetComponent<SpriteRenderer>();

		// カメラ設定
		Camera _camera = Camera.main;

		// カメラのセットアングルの高さを求める
		float worldHeight = _camera.orthographicSize * 2;

		//カメラのセットアングルの横幅を求める
		float worldWidth = worldHeight / Screen.height * Screen.width;

        worldHight = worldHeight;

        CommonItem.s = new Vector3(worldWidth, worldHeight,0);

        // 画像の幅の取得
        float mySizeX = mySR.sprite.bounds.size.x;
        float mySizeY = mySR.sprite.bounds.size.y;

        // 画面いっぱいにするための拡大率
        xScale = worldWidth / mySizeX;

		// 画像を引き延ばす
		transform.localScale = new Vector2(xScale, xScale);

		// 初期位置を画面の端に合わせる
		Vector3 tempV3 = Camera.main.transform.position;
		tempV3.z = 0;
		transform.position = tempV3;

        //ステータスバー分位置調整
        Rect safeArea = Screen.safeArea;
        objPlusY = 0.0f;
        // iPhoneX対応
        if (Screen.width == 1125f && Screen.height == 2436f)
        {
            // Only an exact 1125x2436 screen gets offsets; objPlusY converts the safe area's y
            // inset to world units, while objMinusTopY stays in pixels.
            objPlusY = safeArea.position.y * CommonItem.s.y / 2436f;          //ステータスバー計算結果
            objMinusTopY = 2436 - (safeArea.position.y + safeArea.size.y);   //ホームバー計算結果
        }



        // 初期位置を画面の上部に合わせる
        tempV3 = transform.position;
        // With a centred pivot and the camera at y 0, this lines up the bottom edges: a 20-high
        // scaled sprite in a 10-high view gets y 5, spanning -5 to 15, and objPlusY then lifts it.
        tempV3.y = (mySizeY * xScale - CommonItem.s.y) / 2 + objPlusY;
        transform.position = tempV3;

        //----------------------------------------------

        //back2のスケール変更
        back2.transform.localScale = new Vector2(xScale, xScale);

        float back2SizeY = back2.GetComponent<SpriteRenderer>().sprite.bounds.size.y;

        //back2位置
        tempV3 = back2.transform.position;
        // back2 reuses this sprite's xScale and gets no objPlusY lift.
        tempV3.y = (back2SizeY * xScale - CommonItem.s.y) / 2;
        back2.transform.position = tempV3;
    }

	// Update is called once per frame
	void Update () {

	}
}
