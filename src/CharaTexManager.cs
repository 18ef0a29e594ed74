/*
 * Requests face, whole-body and icon textures for battle characters through the
 * AssetBundleManager, and records which texture name belongs to which character ID so that the Get
 * methods can fetch the loaded texture by name later. LoadBattleCharaTexture gathers cards from
 * the current party's main and sub forms plus one helper, and queues each character ID once.
 * LoadExtraCharaFaceAndBody adds single characters afterwards. The lists are created in Awake and
 * set to null in OnDestroy, so the load and get methods only work between those two calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターテクスチャ管理.
/// </summary>
public class CharaTexManager : MonoBehaviour
{
	/// <summary>
	/// キャラクター管理データ.
	/// </summary>
	private struct CharaTexData 
	{
		public int			_cid;			/// キャラクターID.
		public string		_texName;		/// テクスチャ名.
		
		public CharaTexData( int id, string name )
		{
			this._cid		= id;
			this._texName	= name;
		}
	}

	//---------------------------------

	private List<CharaTexData>	_faceData;		/// 顔テクスチャ.
	private List<CharaTexData>	_bodyData;		/// 全身テクスチャ.
	private List<CharaTexData>	_iconData;		/// アイコンテクスチャ
	private AssetBundleManager _pAssetBundleManager;	/// アセットバンドルマネージャ.
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_faceData	= new List<CharaTexData>();
		_bodyData	= new List<CharaTexData>();
		_iconData	= new List<CharaTexData>();

		_pAssetBundleManager = AssetBundleManager.Get();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		_pAssetBundleManager	= null;
		_faceData				= null;
		_bodyData				= null;
		_iconData				= null;
	}

	/// <summary>
	/// 戦闘で使われているキャラクターテクスチャの先行ロード.
	/// </summary>
	public void LoadBattleCharaTexture()
	{
		// ほんとうはグローバルに絶対ある感じのところに情報飛ばして、一括とかに出来るが、今回は、応急処置のため、こっちで使われるものだけチェック
		PartyForm form = DataManager.user.player.GetPartyForm( DataManager.battle.partyIdx );
		// Each entry is an index into the player's card list; a negative value marks an empty slot
		// and is skipped.
		long[] mainForm = form.mainForm;			// パーティのフォーム番号.
		long[] subForm = form.subForm;				// パーティのフォーム番号.

		// カードを集める
		List<CardInfo> tCardInfo = new List<CardInfo>();
		
		// フォームのカード
		for( int i = 0; i < mainForm.Length; i++ )
		{
			if( mainForm[i] >= 0 )
			{
				CardInfo tForm = DataManager.user.player.GetCardInfoByIndex( mainForm[i] );
				if( tForm == null )
				{
					continue;
				}
				tCardInfo.Add( tForm );
			}
		}
		for( int i = 0; i < subForm.Length; i++ )
		{
			if( subForm[i] >= 0 )
			{
				CardInfo tForm = DataManager.user.player.GetCardInfoByIndex( subForm[i] );
				if( tForm == null )
				{
					continue;
				}
				tCardInfo.Add( tForm );
			}
		}

		// ヘルパー
		FixedHelperData fixHelper = null;
		// A fixed helper for the last played quest takes precedence; the selected helper is used
		// only when there is no fixed helper.
		if( DataManager.quest.lastPlayedQuest != null )
		{
			fixHelper = DataManager.quest.GetFixedHelperData( DataManager.quest.lastPlayedQuest.quest_id );
		}

		if( fixHelper != null )
		{
			CardInfo helper = fixHelper.makeCardInfo();
			tCardInfo.Add( helper );
		}
		else if( DataManager.battle.selectedHelper != null )
		{
			CardInfo helper = DataManager.battle.selectedHelper.card;
			tCardInfo.Add( helper );
		}

		//----------------------------------------------
		//----------------------------------------------
		// カード集め終わり
		//----------------------------------------------
		//----------------------------------------------
	 	List<int> cidCheckList = new List<int>();
		int tCID = 0;
		string tTexName = string.Empty;

		// テクスチャを集める
		foreach( CardInfo card in tCardInfo )
		{
			tCID = card.ID;
			// Deduplicates by card ID, so two cards of the same character queue each texture only
			// once.
			if( cidCheckList.Contains( tCID ) )
			{
				continue;
			}
			else
			{
				cidCheckList.Add( tCID );	//一度作ったキャラクターのリストは作らない.

				// 顔
				tTexName = string.Format( "cha_2d_face_{0:D5}", tCID );
				_pAssetBundleManager.LoadRequest( typeof(Texture2D), "Bundle/Trimmed_BustUp", tTexName );
				_faceData.Add( new CharaTexData( tCID, tTexName ) );

				// 全身
				tTexName = string.Format( "cha_2d_whole_{0:D5}", tCID );
				_pAssetBundleManager.LoadRequest( typeof(Texture2D), "Bundle/Trimmed_Whole", tTexName );
				_bodyData.Add( new CharaTexData( tCID, tTexName ) );

				// アイコン
				tTexName = string.Format( "cha_2d_icon_{0:D5}", tCID );
				_pAssetBundleManager.LoadRequest( typeof(Texture2D), "Bundle/Card_Icon", tTexName );
				_iconData.Add( new CharaTexData( tCID, tTexName ) );
			}
		}
	}

	/// <summary>
	/// 顔と体の追加ロード
	/// 出て来たのは、あくまで、緊急対応で、テクスチャのミスアリで、1~7回に乱数変換したので、その対応.
	/// </summary>
	/// <param name="cid">顔情報 = チャラNo</param>
	public void LoadExtraCharaFaceAndBody( int cid )
	{
		// 顔.
		string tTexName = string.Format( "cha_2d_face_{0:D5}", cid );
		// Requests only textures that GetObject cannot return yet, so textures already loaded are
		// not requested again; icons are never requested here.
		if( _pAssetBundleManager.GetObject(typeof(Texture2D), tTexName) == null )
		{
			_pAssetBundleManager.LoadRequest( typeof(Texture2D), "Bundle/Trimmed_BustUp", tTexName );
			// If an entry for this ID already exists, the new one has the same name, so lookups
			// still resolve to the same texture.
			_faceData.Add( new CharaTexData( cid, tTexName ) );
		}
		// 体
		tTexName = string.Format( "cha_2d_whole_{0:D5}", cid );
		if( _pAssetBundleManager.GetObject(typeof(Texture2D), tTexName) == null )
		{
			_pAssetBundleManager.LoadRequest( typeof(Texture2D), "Bundle/Trimmed_Whole", tTexName );
			_bodyData.Add( new CharaTexData( cid, tTexName ) );
		}
	}

	/// <summary>
	/// 顔テクスチャの取得.
	/// </summary>
	/// <returns>テクスチャ</returns>
	/// <param name="cid">キャラクターID.</param>
	public Texture2D GetFaceTexture( int cid )
	{
		// Linear search that returns the first entry with the ID. It returns null when the ID was
		// never recorded, and the result is also null when GetObject returns nothing for the name.
		foreach( CharaTexData fd in _faceData )
		{
			if( fd._cid == cid )
			{
				return (Texture2D)(_pAssetBundleManager.GetObject( typeof(Texture2D), fd._texName ));
			}
		}
		return null;
	}
	/// <summary>
	/// 全身テクスチャの取得.
	/// </summary>
	/// <returns>テクスチャ</returns>
	/// <param name="cid">キャラクターID.</param>
	public Texture2D GetBodyTexture( int cid )
	{
		foreach( CharaTexData fd in _bodyData )
		{
			if( fd._cid == cid )
			{
				return (Texture2D)( _pAssetBundleManager.GetObject( typeof(Texture2D), fd._texName ) );
			}
		}
		return null;
	}
	/// <summary>
	/// アイコンテクスチャの取得.
	/// </summary>
	/// <returns>テクスチャ</returns>
	/// <param name="cid">キャラクターID.</param>
	public Texture2D GetIconTexture( int cid )
	{
		foreach( CharaTexData fd in _iconData )
		{
			if( fd._cid == cid )
			{
				return (Texture2D)( _pAssetBundleManager.GetObject( typeof(Texture2D), fd._texName ) );
			}
		}
		return null;
	}
}
