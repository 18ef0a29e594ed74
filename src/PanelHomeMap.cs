/*
 * Shows the map for one world on the home screen, with one icon for each unlocked area of that
 * world. CreateMap builds the texture name from the world id and reuses a texture already in
 * _mapTexList. Otherwise it requests the texture from the asset bundle and polls for it in the
 * LoadMapTexture coroutine. Either way it then rebuilds the icons through InitAreaIcons.
 * _isMapReady turns true only once a texture is on screen, so callers can poll IsMapReady.
 * SelectArea recovers the area id from the name given to each icon and passes it to _panelHome.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelHomeMap : MonoBehaviour {
	public PanelHome		_panelHome;
	public UITexture		_mapTex;
	public GameObject		_nullAreaIcon;
	/// <summary>
	/// Stays -1 until the first CreateMap; a repeat call with the same id returns early without
	/// rebuilding anything.
	/// </summary>
	private int				_curWorldId;
	private List<daAreaInfo>	_curAreaList;
	private List<AreaIcon>	_areaIconList;
	private List<Texture2D>	_mapTexList;
	private String			_mapTexName;
	private GameObject		_nextIcon;
	private int				_nextMainAreaID;
	private bool			_isMapReady;

	void Awake () {
		_curWorldId = -1;
		_curAreaList = new List<daAreaInfo>();
		_areaIconList = new List<AreaIcon>();
		_mapTexList = new List<Texture2D>();
		_nextIcon = null;
		_nextMainAreaID = -1;
		_isMapReady = false;
	}

	void OnDestroy () {
		// ロード中だった場合そちらを止める
		StopCoroutine("LoadMapTexture");
	}

	public void CreateMap ( int worldID )
	{
		// すでに生成済のワールドなら処理を行わない
		if ( _curWorldId == worldID ){
			return;
		}
		_curWorldId = worldID;
		_isMapReady = false;
		// 生成するMAPテクスチャ名を作成
		_mapTexName = String.Format( "HomeMAP_{0:D2}", worldID );

		// 生成済のMAPがあればそれを使う
		int texIdx = GetMapTexIdx(_mapTexName);
		if ( texIdx < 0 ){
			// 別スレッドでテクスチャ読み込み
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/HomeSelect", _mapTexName);
			_mapTex.enabled = false;
			// Started by name so that OnDestroy can stop it by the same name; the map stays hidden
			// until the coroutine assigns the texture.
			StartCoroutine("LoadMapTexture");
		} else {
			_mapTex.mainTexture = _mapTexList[texIdx];
			_mapTex.enabled = true;
			_mapTex.MarkAsChangedLite();
			_isMapReady = true;
		}

		// エリアアイコン生成
		InitAreaIcons();
	}

	public void InitAreaIcons ()
	{
		// 現在生成してあるエリアアイコンを一度クリア
		_curAreaList.Clear();

		// 解放済のエリア抽出
		daAreaInfo[] allArea = DataManager.map.getAreas();
		if ( _nextIcon != null ){
			_nextIcon.SetActive(false);
			NGUITools.Destroy(_nextIcon);
			_nextIcon = null;
			_nextMainAreaID = -1;
		}
		for ( int i=0; i<allArea.Length; i++ )
		{
			// Keeps only areas of the current world whose open value is zero or more.
			if ( allArea[i].worldId != _curWorldId ||	// 対象エリアでない
				 allArea[i].open	< 0 ){				// 未解放エリア
				continue;
			}
			_curAreaList.Add( allArea[i] );
		}

		// 次のメインストーリーエリアIDを取得
		QuestDigest nextMain = DataManager.quest.nextMainQuest;
		if ( nextMain != null ){
			_nextMainAreaID = nextMain.area_id;
		}

		// エリアアイコン生成
		for ( int i=0; i<_areaIconList.Count; i++ ){
			_areaIconList[i].Destroy();
		}
		_areaIconList.Clear();

		GameObject iconObj	= null;
		AreaIcon icon		= null;
		GameObject resObj	= Resources.Load("2D/Prefab/Map/AreaIcon") as GameObject;

		for ( int i=0; i<_curAreaList.Count; i++ )
		{
			iconObj = NGUITools.AddChild( _nullAreaIcon, resObj );
			// The area id is padded to four digits, e.g. area 12 becomes AreaIcon_0012; SelectArea
			// parses it back from the text after the last underscore.
			iconObj.name = String.Format( "AreaIcon_{0:D4}", _curAreaList[i].areaId );
			icon = iconObj.GetComponent<AreaIcon>();
			icon.Initialize( gameObject, _curAreaList[i] );
			_areaIconList.Add(icon);

			// 次のメインストーリーエリアならアイコンを飛び出るやつにする
			if ( _curAreaList[i].areaId == _nextMainAreaID ){
				icon.SetNextIcon();
			}
		}
	}

	public bool IsMapReady ()
	{
		return _isMapReady;
	}

	void Update ()
	{
	}

	private int GetMapTexIdx ( string name )
	{
		// Linear search over the textures cached by LoadMapTexture; -1 means this name has not
		// been loaded yet.
		for ( int i=0; i<_mapTexList.Count; i++ ) {
			if ( _mapTexList[i].name == name ){
				return i;
			}
		}
		return -1;
	}

	private void SelectArea ( GameObject obj ) {
		// 再生
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// 名前からエリアIDを取得
		string name = obj.name;
		string numTag = name.Substring( name.LastIndexOf('_') + 1 );
		int areaID = 0;
		// If the suffix does not parse, TryParse leaves areaID at 0, and that 0 is still passed
		// on.
		int.TryParse( numTag, out areaID );

		// エリアセレクトへ
		_panelHome.SelectArea( areaID );
	}

	IEnumerator LoadMapTexture ( )
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = null;
		// Polls once per frame until GetObject returns a Texture2D. The loop has no frame limit,
		// so it runs until the asset appears or OnDestroy stops it.
		while ( tex == null )
		{
			tex = bundleManager.GetObject(typeof(Texture2D), _mapTexName, null) as Texture2D;
			yield return null;
		}

		_mapTex.mainTexture = tex;
		_mapTex.enabled = true;
		_mapTex.MarkAsChangedLite();
		_isMapReady = true;
		yield return null;

		// The texture is cached only after the map is shown, so a later CreateMap for this world
		// takes the reuse branch without loading again.
		_mapTexList.Add(tex);
		yield return null;
	}
}
