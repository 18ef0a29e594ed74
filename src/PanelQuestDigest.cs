/*
 * Fills a horizontal list of quest icons for one place and sizes the list's drag area to match.
 * InitDigest reuses icon items kept from earlier calls, adds items from a prefab only when there
 * are more quests than items, and destroys the extra items from the end. For each quest it picks a
 * built-in icon id and a sort priority from the quest type. It then picks a texture name: a server
 * icon by the icon field, else one by quest id, else the limited-entry icon, else the type icon.
 * Texture creation is requested once for all collected ids and names after the loop, and BringIn
 * and Dismiss only toggle the panel root.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelQuestDigest : MonoBehaviour 
{
	public GameObject _nullPanel;
	public UILabel _placeName;
	public UIDraggablePanel	_dragPanel;
	public UIGrid _listGrid;

	private List<QuestDigestItem> _questIcons;
	private BoxCollider _dragCollider;

	void Awake()
	{
		_questIcons = new List<QuestDigestItem>();
		// InitDigest resizes this collider whenever there are quests, so the grid object needs a
		// BoxCollider.
		_dragCollider = _listGrid.collider as BoxCollider;
	}

	public void InitDigest( MapTextureManager texManager, daPlaceInfo placeInfo )
	{
		_placeName.text = placeInfo.name;

		QuestDigest[] digests = placeInfo.getQuests();
		// Item count from the previous call: indices below it are reused, and indices from num up
		// to it are destroyed after the loop.
		int listNum = _questIcons.Count;
		int num = 0;

		// A null quest array counts as zero quests, so the loop is skipped and every existing item
		// is destroyed.
		if( digests != null )
		{
			num = digests.Length;
		}

		List<int> questIconIds = new List<int>( num );
		List<string> questIconTexNames = new List<string>( num );

		GameObject itemObj 	= null;
		QuestDigestItem item = null;
		int iconId = 0;
		bool isBuyEpisode = false;
		int episodeIndex = -1;
		int episodeStep = -1;
		int priority = 0;

		string iconName;
		GameObject rootObj = _listGrid.gameObject;
		GameObject itemPrefab = null;

		for( int i = 0; i < num; i++ )
		{
			if( i < listNum )
			{
				item = _questIcons[i];
			}
			else
			{
				// The prefab is loaded at most once per call, and only when the list has to grow.
				if( itemPrefab == null )
				{
					itemPrefab = Resources.Load( "2D/Prefab/Map/QuestIcon" ) as GameObject;
				}

				itemObj = NGUITools.AddChild( rootObj, itemPrefab ) as GameObject;
				item = itemObj.GetComponent<QuestDigestItem>();
				_questIcons.Add( item );
			}

			// These are reset for each quest so the previous quest's values never carry over; only
			// the Main, Side, Campaign and Card branches change them.
			isBuyEpisode = true;
			episodeIndex = -1;
			episodeStep = -1;

			if( digests[i].type == QuestType.Main )
			{
				iconId = MapTextureManager._iconIdMain;

				EpisodeDesc descMain = DataManager.episode.getEpisodeDesc( digests[i].quest_id );
				// Index and step are shown one-based: a desc with index 0 and step 2 gives 1 and
				// 3.
				episodeIndex = descMain.index + 1;
				episodeStep	 = descMain.step + 1;	// ストーリークエストのステップ情報
				priority = 0;
			}
			else if( digests[i].type == QuestType.Side )
			{
				iconId = MapTextureManager._iconIdSide;

				priority = 1;
				EpisodeDesc descSide = DataManager.episode.getEpisodeDesc( digests[i].quest_id );
				episodeIndex = descSide.index + 1;
				episodeStep	 = descSide.step + 1;	// ストーリークエストのステップ情報
			}
			else if( digests[i].type ==  QuestType.Campaign )
			{
				iconId = MapTextureManager._iconIdChain;

				priority = 2;
				DataManager.episode.getCampaginIndex( digests[i].quest_id, out episodeIndex, out episodeStep );
			}
			else if( digests[i].type == QuestType.Other && digests[i].is_casino == true )
			{
				iconId = MapTextureManager._iconIdCasino;
				priority = 5;
				// カジノだよ
			}
			else if( digests[i].type == QuestType.Other )
			{
				iconId = MapTextureManager._iconIdSpQuest;
				priority = 5;
				// スペシャル＆フリー＆チャレンジじゃないコレ
			}
			else if( digests[i].type == QuestType.Card )
			{
				EpisodeDesc descCard = DataManager.episode.getEpisodeDesc( digests[i].quest_id );
				iconId = descCard.id;
				// For Card quests the icon id is the episode id, and isBuyEpisode holds whether
				// the player owns that card.
				isBuyEpisode = DataManager.user.player.IsOwnedCard( iconId );
				if( isBuyEpisode == true )
				{
					priority = 3;
				}
				else
				{
					// 未所持エピソードは優先度低く
					priority = 9;
				}
			}
			else if( digests[i].type == QuestType.Event && digests[i].eneset_treasure == null )
			{
				priority = 4;
				iconId = MapTextureManager._iconIdEvent;
			}
			else if( digests[i].is_infinite == true )
			{
				// Branch order matters: an Event quest with a treasure set skips the Event branch
				// and lands here if infinite, otherwise on the free icon.
				priority = 6;
				iconId = MapTextureManager._iconIdChallenge;
			}
			else
			{
				priority = 7;
				iconId = MapTextureManager._iconIdFree;
			}

			string questIconName = "QI_" + digests[i].icon;
			string questIconId = string.Format( "QI_{0:D6}", digests[i].quest_id );
			// A name-based icon wins over an id-based one, and the id is padded to six digits, so
			// id 42 looks for QI_000042. Server names go to questIconTexNames, built-in ids go to
			// questIconIds.
			if( digests[i].icon != null && DataManager.file.isServerFileExists( "Town", questIconName ) == true )
			{
				// クエストアイコンを優先する
				questIconTexNames.Add( questIconName );
				iconName = questIconName;
			}
			else if( DataManager.file.isServerFileExists( "Town", questIconId ) == true )
			{
				questIconTexNames.Add( questIconId );
				iconName = questIconId;
			}
			else if( digests[i].entry_limited != null )
			{
				questIconIds.Add( MapTextureManager._iconIdLimit );
				iconName = texManager.GetIconTexName( MapTextureManager._iconIdLimit );
			}
			else
			{
				questIconIds.Add( iconId );
				iconName = texManager.GetIconTexName( iconId );
			}

			// The name holds the two-digit priority and then the four-digit index, e.g. priority 1
			// at index 3 gives 01_QuestIcon_0003, so ordering by name groups items by priority and
			// then by input order.
			item.gameObject.name = string.Format("{0:D2}_QuestIcon_{1:D4}", priority, i );
			item.Initialize( texManager, iconName, isBuyEpisode, episodeIndex, episodeStep );
		}

		// Skipped when no quest needs a texture, which includes the case where num is zero.
		if( questIconIds.Count > 0 || questIconTexNames.Count > 0 )
		{
			texManager.CreateIconTextures( questIconIds, questIconTexNames );
		}

		// 使われなくなったアイコンを削除
		for( int i = listNum - 1; i >= num; i-- )
		{
			// The loop walks downward, so RemoveAt never shifts an index that is still to be
			// visited.
			_questIcons[i].DestroyItem();
			_questIcons.RemoveAt(i);
		}

		// ドラッグエリアの調整
		if( num > 0 )
		{
			Vector3 center = _dragCollider.center;
			Vector3 size = _dragCollider.size;
			// The collider spans all cells and is centred on them. With cellWidth 100 and 3
			// quests, size.x is 300 and center.x is 100, the middle of cells at 0, 100 and 200.
			// With zero quests the old size stays.
			size.x = _listGrid.cellWidth * num;
			center.x = _listGrid.cellWidth * ( num - 1 ) * 0.5f;
			_dragCollider.center = center;
			_dragCollider.size = size;
		}
	}

	public void DestroyItems()
	{
		// After this the list is empty, so the next InitDigest builds every item anew.
		foreach( QuestDigestItem item in _questIcons )
		{
			item.DestroyItem();
		}

		_questIcons.Clear();
	}


	public void BringIn()
	{
		_nullPanel.SetActive( true );

		if( _questIcons.Count > 0 )
		{
			// Lays out the items that InitDigest added or renamed before the view is reset to its
			// start.
			_listGrid.Reposition();
			// 引っ張ったままリストを開くとスプリングが延々残るので無効にしておく
			_dragPanel.DisableSpring();
			_dragPanel.ResetPosition();
		}
	}


	public void Dismiss()
	{
		_nullPanel.SetActive( false );
	}


	public bool IsPanelIn()
	{
		return _nullPanel.activeSelf;
	}


	void Close()
	{
		// Adds the cancel sound to Dismiss.
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Dismiss();
	}
}
