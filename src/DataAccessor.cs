/*
 * Wraps a server connection component so that game code can issue API calls as coroutines, and
 * applies the JSON replies to the shared DataManager state. Awake registers one instance and
 * attaches a ServerProvider to the same GameObject. Each public call then checks that instance,
 * builds a query path, starts a provider coroutine and, in the callback, reads the "res" code
 * through getAPIResult. Most callbacks hand the reply to dispatchServerData, which walks its
 * "body" recursively and passes each dictionary node to processServerData. That method switches on
 * the node's type and proc codes to replace, override, append to or remove from the matching
 * DataManager data. Master-data loaders parse large tables on a newly started Thread and return
 * it, so the caller must wait for that thread before it reads the table.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

// =============================================================================
// サーバー通信ラッパー
// =============================================================================
public class DataAccessor : MonoBehaviour
{

    /// <summary>
    /// Static so that a second DataManager-style component can detect it; the first Awake sets it,
    /// and a later instance only asserts and leaves it unchanged.
    /// </summary>
    static DataAccessor _inst;

    /// <summary>
    /// Joins the provider's ServerHost and the given path with one slash. For example, path
    /// "img/a.png" gives ServerHost + "/img/a.png". A path that starts with a slash therefore
    /// produces a double slash. This reads the static _provider, so it only works after Awake has
    /// run.
    /// </summary>
    public string getWebURL(string path)
    {
        return _provider.ServerHost + "/" + path;
    }

    /// <summary>
    /// Static and assigned only in Awake. It stays null until then, which is what CheckInstance
    /// asserts against before each call.
    /// </summary>
    static ServerProvider _provider = null;

    /// <summary>
    /// Runs once per component. The guard keeps the first instance and its provider; a duplicate
    /// returns before it can attach a second ServerProvider or reset the merge flag.
    /// </summary>
    void Awake()
    {
        if (_inst != null)
        {
            DebugUtils.Assert(false, "DataAccessor が多重起動されています");
            return;
        }
        _inst = this;
        // Attaches the provider by component name to this same GameObject. Its coroutines are
        // started with this component's StartCoroutine, so they are bound to this object's
        // lifetime in Unity.
        _provider = this.gameObject.AddComponent("ServerProvider") as ServerProvider;
        // Starts outside present-merge mode, so a CARD_LIST append that arrives outside
        // receivePresent opens a fresh reward card list.
        _presentCardMergeMode = false;
    }

    /// <summary>
    /// Holds the cards from the most recent CARD_LIST APPEND node. Every CARD_LIST node resets it
    /// to null first, and receivePresent inspects it after dispatch to see whether any cards were
    /// actually added.
    /// </summary>
    CardInfo[] _addCardArray;
    /// <summary>
    /// True only while receivePresent dispatches a reply for several presents. In that state
    /// CARD_LIST APPEND adds to the reward list that receivePresent created, instead of starting a
    /// new list for each node.
    /// </summary>
    bool _presentCardMergeMode;

    /// <summary>
    /// Exposes the static provider for callers that need provider calls not wrapped here.
    /// </summary>
    public ServerProvider provider { get { return _provider; } }

    /// <summary>
    /// Only asserts; it does not return early. A call made before Awake still proceeds and fails at
    /// the first use of _provider.
    /// </summary>
    void CheckInstance()
    {
        DebugUtils.Assert(_inst != null, "inst = NULL");
        DebugUtils.Assert(_provider != null, "prov = NULL");
    }

    /// <summary>
    /// API実行結果の取得
    /// </summary>
    /// <param name="result">実行結果格納オブジェクト</param>
    DP_RESULT getAPIResult(Dictionary<string, object> result)
    {
        // Defaults to ERR_UNKNOWN when the reply has no "res" key. Otherwise the value's text is
        // parsed as an int and cast to DP_RESULT, so a "res" of 3 becomes (DP_RESULT)3. A
        // non-numeric value makes int.Parse throw, and a null result dictionary throws on
        // ContainsKey.
        DP_RESULT ret = DP_RESULT.ERR_UNKNOWN;
        if (result.ContainsKey("res"))
        {
            ret = (DP_RESULT)int.Parse(result["res"].ToString());
        }
        return ret;
    }

    public void releaseDownload2(int handle)
    {
        // Hands a handle obtained from requestDownload2 back to the provider.
        CheckInstance();
        _provider.releaseDownload2(handle);
    }

    public DownloadInfo getDownloadInfo(int handle)
    {
        CheckInstance();
        // Looks up the provider's record for a handle; the handle must come from requestDownload2.
        return _provider.getDownloadInfo(handle);
    }

    public int requestDownload2(DeliverFileInfo fileinfo)
    {
        CheckInstance();
        // Registers a bundle download with the provider and returns the handle used by
        // startDownload2, getDownloadInfo and releaseDownload2.
        return _provider.requestDownloadBundle(fileinfo);
    }

    public void downloadFile(Action<WebClient> wc, DeliverFileInfo info)
    {
        CheckInstance();
        // Runs the provider's single-file download coroutine on this component; the WebClient
        // callback is passed through unchanged.
        StartCoroutine(_provider.downloadFile(wc, info));
    }

    public void startDownload2(Action<DP_RESULT> resultCallBack, int handle)
    {
        CheckInstance();
        // Runs the download for a previously requested handle. The provider's result code is
        // forwarded to the caller's callback as is.
        StartCoroutine(_provider.downloadFile2(results =>
        {
            DeliverFileInfo info = _provider.getDownloadInfo(handle).info;
            resultCallBack(results);
        }, handle));
    }

    public void startLogin(System.Action<DP_RESULT> resultCallBack, bool processError)
    {
        CheckInstance();
        // The provider's login coroutine delivers raw reply data. checkLogin turns it into a
        // DP_RESULT, and only that code reaches the caller. processError is forwarded to the
        // provider untouched.
        StartCoroutine(_provider.login(data =>
        {
            DP_RESULT ret = _provider.checkLogin(data);
            resultCallBack(ret);
        }, processError));
    }

    /// <summary>
    /// Applies one server node to client state. The node needs "type", "proc" and "data" keys; the
    /// first one missing is reported as TYPE_ERROR, PROC_ERROR or DATA_ERROR, checked in that
    /// order. Otherwise type and proc are parsed as integers and the code switches on type and then
    /// on proc. The parsed type is returned, including for types with no case, so dispatch callers
    /// can test which types a reply carried. Several types return DATA_ERROR when their data is not
    /// a dictionary.
    /// </summary>
    RES_TYPE processServerData(Dictionary<string, object> node)
    {
        if (!node.ContainsKey("type"))
        {
            return RES_TYPE.TYPE_ERROR;
        }
        if (!node.ContainsKey("proc"))
        {
            return RES_TYPE.PROC_ERROR;
        }
        if (!node.ContainsKey("data"))
        {
            return RES_TYPE.DATA_ERROR;
        }
        // Both codes arrive as numbers whose text is parsed; a non-numeric value throws
        // FormatException before any state is touched.
        RES_TYPE recvType = (RES_TYPE)int.Parse(node["type"].ToString());
        RES_PROC recvProc = (RES_PROC)int.Parse(node["proc"].ToString());

        // Set by every proc branch that applies data. Only the FRIEND_LIST case reads it, to
        // decide whether to store "validtime".
        bool changed = false;
        switch (recvType)
        {
            case RES_TYPE.USER_DATA:
                {
                    // REPLACE fills a fresh PlayerInfo, so any field missing from the data takes
                    // the type's default rather than the old value. OVERRIDE instead writes into
                    // the existing player, keeping fields the data omits.
                    PlayerInfo player = new PlayerInfo();
                    switch (recvProc)
                    {
                        case RES_PROC.REPLACE:
                            changed = true;
                            Json.ToObject(player, node["data"]);
                            DataManager.user.player = player;

                            // ゲーム名が記録されていなかったら記録する
                            if (DataManager.user.player.heroName == null)
                            {
                                DataManager.user.player.heroName = DataManager.user.player.name;
                            }

                            // On REPLACE a missing "tutorial" key is recorded as -1 instead of the
                            // fresh object's default, so a player whose data has no tutorial step
                            // is distinguishable.
                            Dictionary<string, object> data = node["data"] as Dictionary<string, object>;
                            if (!data.ContainsKey("tutorial"))
                            {
                                DataManager.user.player.tutorial = -1;
                            }
                            // Both player procs report ROLE_INFO_CHANGE after the player data has
                            // been written and heroName has been filled in.
                            TalrorixPlugin.SubmitExtendData(TalrorixPlugin.ExtendDataType.ROLE_INFO_CHANGE);
                            break;

                        case RES_PROC.OVERRIDE:
                            changed = true;
                            // Merges the received keys into the current player object in place;
                            // every key absent from data keeps its previous value.
                            Json.ToObject(DataManager.user.player, node["data"]);

                            // ゲーム名が記録されていなかったら記録する
                            if (DataManager.user.player.heroName == null)
                            {
                                DataManager.user.player.heroName = DataManager.user.player.name;
                            }
                            TalrorixPlugin.SubmitExtendData(TalrorixPlugin.ExtendDataType.ROLE_INFO_CHANGE);
                            break;
                    }
                }
                break;
            case RES_TYPE.CARD_LIST:
                // Cleared for every CARD_LIST node, even when no player exists, so after dispatch
                // _addCardArray is non-null only if the last CARD_LIST node was an APPEND.
                _addCardArray = null;
                // Card data needs a loaded player; without one the node is ignored but its type is
                // still returned.
                if (DataManager.user == null || DataManager.user.player == null)
                    break;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        // Replaces the whole card array. update() runs on each card so values
                        // derived from its raw fields are ready before anything reads them.
                        DataManager.user.player.card = Json.ToObjectArray<CardInfo[]>(node["data"]);
                        foreach (var card in DataManager.user.player.card)
                        {
                            card.update();
                        }
                        break;
                    case RES_PROC.OVERRIDE:
                        changed = true;
                        // Merges each received entry into the existing card that has the same
                        // "idx". Entries without "idx" are skipped, and data that is not a list
                        // changes nothing.
                        List<object> recvCardList = node["data"] as List<object>;
                        if (recvCardList != null)
                        {
                            foreach (var recvCard in recvCardList)
                            {
                                Dictionary<string, object> recvCardNode = recvCard as Dictionary<string, object>;

                                if (recvCardNode.ContainsKey("idx"))
                                {
                                    CardInfo card = DataManager.user.player.GetCardInfoByIndex(long.Parse(recvCardNode["idx"].ToString()));
                                    // 保存データを作っておかないと重複起動時の
                                    // 終了処理において元データに戻れない。
                                    card.createSaveData();

                                    // Only keys present in the node overwrite the card's fields;
                                    // update() then recomputes its derived values.
                                    Json.ToObject(card, recvCardNode);
                                    card.update();
                                }
                            }
                        }

                        break;

                    case RES_PROC.APPEND:
                        changed = true;
                        // New or changed cards, merged by idx below. update() runs before the
                        // merge so that both the stored array and the reward list get prepared
                        // cards.
                        _addCardArray = Json.ToObjectArray<CardInfo[]>(node["data"]);
                        foreach (var card in _addCardArray)
                        {
                            card.update();
                        }
                        if (_addCardArray != null)
                        {
                            if (DataManager.user.player.card == null)
                            {
                                DataManager.user.player.card = _addCardArray;
                            }
                            else
                            {
                                // idx starts at the old length and grows as cards are appended, so
                                // later incoming cards are also compared with ones added earlier
                                // in this loop. Example: existing idx [1,2] and appended [2',3]
                                // gives [1,2',3]; 2' replaces slot 1 and 3 is added at slot 2.
                                int idx = DataManager.user.player.card.Length;
                                foreach (CardInfo add in _addCardArray)
                                {
                                    bool update = false;
                                    for (int i = 0; i < idx; i++)
                                    {
                                        if (DataManager.user.player.card[i].idx == add.idx)
                                        {
                                            DataManager.user.player.card[i] = add;
                                            update = true;
                                            break;
                                        }
                                    }

                                    if (update)
                                    {
                                        continue;
                                    }

                                    // Array.Resize allocates a copy one element longer for each
                                    // new card, then the card is written at the new last slot.
                                    Array.Resize( ref DataManager.user.player.card, idx + 1 );
                                    DataManager.user.player.card[idx] = add;
                                    idx++;
                                }
                            }

                            // Outside merge mode each APPEND node starts its own reward list. In
                            // merge mode receivePresent has already created one, and the cards
                            // keep accumulating in it.
                            if (_presentCardMergeMode == false)
                            {
                                SeqReward.CreateNewCardList();
                            }

                            // Every appended card is passed to the reward list, including cards
                            // that replaced an existing entry with the same idx.
                            foreach (var card in _addCardArray)
                            {
                                SeqReward.AddCardList(card);
                            }
                        }
                        break;

                    case RES_PROC.REMOVE:
                        changed = true;
                        // Collects the "idx" of each entry and removes them in one RemoveCards
                        // call. Entries without "idx" are skipped, and non-list data leads to a
                        // call with an empty array.
                        List<long> removeList = new List<long>();
                        List<object> recvRemoveList = node["data"] as List<object>;
                        if (recvRemoveList != null)
                        {
                            foreach (var recvCard in recvRemoveList)
                            {
                                Dictionary<string, object> recvCardNode = recvCard as Dictionary<string, object>;

                                if (recvCardNode.ContainsKey("idx"))
                                {
                                    removeList.Add(long.Parse(recvCardNode["idx"].ToString()));
                                }
                            }
                        }
                        DataManager.user.player.RemoveCards(removeList.ToArray());

                        break;
                }
                break;
            // All three applying procs write counts by item id, so REPLACE does not reset items
            // missing from the data; they keep their old counts. REMOVE is ignored.
            case RES_TYPE.ITEM_LIST:
                if (DataManager.user == null || DataManager.user.player == null)
                    break;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                    case RES_PROC.APPEND:
                        changed = true;
                        List<object> recvItemList = node["data"] as List<object>;
                        if (recvItemList != null)
                        {
                            foreach (var recvItem in recvItemList)
                            {
                                Dictionary<string, object> recvItemNode = recvItem as Dictionary<string, object>;
                                if (recvItemNode.ContainsKey("item_id") && recvItemNode.ContainsKey("cnt"))
                                {
                                    int item = int.Parse(recvItemNode["item_id"].ToString());
                                    // Only ids from 1 up to MAX minus 1 are written. For example
                                    // item_id 0, or one equal to MAX, is skipped instead of
                                    // indexing the item array.
                                    if (0 < item && item < (int)ITEMLIST.MAX)
                                    {
                                        DataManager.user.player.item[item] = int.Parse(recvItemNode["cnt"].ToString());
                                    }
                                }
                            }
                        }
                        break;

                    case RES_PROC.REMOVE:
                        break;
                }
                break;

            case RES_TYPE.FRIEND_LIST:
                // Friend data must be a dictionary holding "list" and optionally "validtime"; any
                // other shape ends processing with DATA_ERROR.
                Dictionary<string, object> friend = node["data"] as Dictionary<string, object>;
                if (friend == null)
                {
                    return RES_TYPE.DATA_ERROR;
                }
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        // Replaces the whole friend list, marks each entry as a friend and
                        // prepares its card. friendCnt is kept equal to the list length, which
                        // getFriendList compares to decide whether to refetch.
                        DataManager.user.friendList = Json.ToObjectArray<FriendInfo[]>(friend["list"]);
                        foreach (FriendInfo flist in DataManager.user.friendList)
                        {
                            flist.card.update();
                            flist.isFriend = true;
                        }
                        if (DataManager.user.player != null)
                        {
                            DataManager.user.player.friendCnt = DataManager.user.friendList.Length;
                        }
                        break;

                    case RES_PROC.OVERRIDE:
                        changed = true;
                        // Keeps existing friends whose uid is not in the received list, then
                        // appends every received entry. Example: existing uids [1,2,3] and
                        // received [2,4] give [1,3,2,4]. The list named removeList holds this
                        // merged result.
                        FriendInfo[] recvList = Json.ToObjectArray<FriendInfo[]>(friend["list"]);
                        List<FriendInfo> removeList = new List<FriendInfo>();
                        foreach (FriendInfo flist in DataManager.user.friendList)
                        {
                            bool skip = false;
                            foreach (FriendInfo recv in recvList)
                            {
                                if (flist.uid == recv.uid)
                                {
                                    skip = true;
                                    break;
                                }
                            }
                            if (skip == true)
                                continue;
                            removeList.Add(flist);
                        }
                        foreach (FriendInfo list in recvList)
                        {
                            list.card.update();
                            list.isFriend = true;
                            removeList.Add(list);
                            // Every received entry is added; a break here kept only the first.
                        }
                        DataManager.user.friendList = removeList.ToArray();
                        if (DataManager.user.player != null)
                        {
                            DataManager.user.player.friendCnt = DataManager.user.friendList.Length;
                        }
                        break;

                    case RES_PROC.REMOVE:
                        changed = true;
                        // Keeps every existing friend whose uid is absent from the received list;
                        // for example [1,2,3] minus [2] gives [1,3].
                        FriendInfo[] wants = Json.ToObjectArray<FriendInfo[]>(friend["list"]);
                        List<FriendInfo> newList = new List<FriendInfo>();
                        foreach (FriendInfo base_info in DataManager.user.friendList)
                        {
                            bool isLeave = true;
                            foreach (FriendInfo remove in wants)
                            {
                                if (base_info.uid == remove.uid)
                                {
                                    isLeave = false;
                                    break;
                                }
                            }
                            if (isLeave)
                            {
                                newList.Add(base_info);
                            }
                        }
                        DataManager.user.friendList = newList.ToArray();
                        if (DataManager.user.player != null)
                        {
                            DataManager.user.player.friendCnt = DataManager.user.friendList.Length;
                        }
                        break;

                    // Merges by uid in the same way as card APPEND: a matching uid replaces the
                    // entry in place, and a new uid is appended at the end. A null friend list is
                    // replaced by the received array.
                    case RES_PROC.APPEND:
                        {
                            changed = true;

                            FriendInfo[] sendwants = Json.ToObjectArray<FriendInfo[]>(friend["list"]);

                            foreach (FriendInfo info in sendwants)
                            {
                                info.isFriend = true;
                                info.card.update();
                            }

                            if (sendwants != null)
                            {
                                if (DataManager.user.friendList == null)
                                {
                                    DataManager.user.friendList = sendwants;
                                }
                                else
                                {
                                    int idx = DataManager.user.friendList.Length;
                                    foreach (FriendInfo add in sendwants)
                                    {
                                        bool update = false;
                                        for (int i = 0; i < idx; i++)
                                        {
                                            if (DataManager.user.friendList[i].uid == add.uid)
                                            {
                                                DataManager.user.friendList[i] = add;
                                                update = true;
                                                break;
                                            }
                                        }

                                        if (update)
                                        {
                                            continue;
                                        }

                                        Array.Resize(ref DataManager.user.friendList, idx + 1);
                                        DataManager.user.friendList[idx] = add;
                                        idx++;
                                    }

                                }
                            }

                            if (DataManager.user.player != null)
                            {
                                DataManager.user.player.friendCnt = DataManager.user.friendList.Length;
                            }
                        }
                        break;
                }

                // The expiry is stored only when one of the four procs ran. getFriendList compares
                // it with server time to decide whether its cache is still usable.
                if (changed == true && friend.ContainsKey("validtime"))
                {
                    DataManager.user.FriendListExpire = int.Parse(friend["validtime"].ToString());
                }

                break;

            case RES_TYPE.PLACE_LIST:
            case RES_TYPE.EVENT_PLACE_LIST:
                // Both place list types feed the same updatePlaceFlag, and REPLACE, OVERRIDE and
                // APPEND are treated alike; non-list data is ignored.
                List<object> place = node["data"] as List<object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                    case RES_PROC.APPEND:
                        changed = true;
                        if (place != null)
                        {
                            DataManager.map.updatePlaceFlag(place);
                        }
                        break;
                    case RES_PROC.REMOVE:
                        break;
                }
                break;

            // クエスト
            case RES_TYPE.MAIN_QUEST_LIST:
            case RES_TYPE.CHARA_QUEST_LIST:
            case RES_TYPE.OTHER_QUEST_LIST:
                List<object> questList = node["data"] as List<object>;

                // Flagged for every quest node before the proc switch, whichever proc arrives, so
                // readers know quest data was touched in this reply.
                DataManager.quest.isQuestUpdated = true;
                switch (recvProc) {
                    case RES_PROC.REPLACE:
                        changed = true;
                        if (questList != null) {
                            // REPLACE clears the current entries of this quest type before
                            // loading, so quests missing from the data disappear. OVERRIDE and
                            // APPEND only update, and REMOVE deletes the listed ones.
                            DataManager.quest.clearCurrent(recvType);
                            DataManager.quest.updateCurrent(recvType, questList);
                        }
                        break;

                    case RES_PROC.OVERRIDE:
                    case RES_PROC.APPEND:
                        changed = true;
                        if (questList != null) {
                            DataManager.quest.updateCurrent(recvType, questList);
                        }
                        break;

                    case RES_PROC.REMOVE:
                        changed = true;
                        if (questList != null) {
                            DataManager.quest.removeCurrent(recvType, questList);
                        }
                        break;

                    default:
                        break;
                }
                break;

            case RES_TYPE.HELP_LIST:
                // Helper data must be a dictionary with "list" and optionally "validtime";
                // otherwise DATA_ERROR is returned.
                Dictionary<string, object> helpNode = node["data"] as Dictionary<string, object>;
                if (helpNode == null)
                {
                    return RES_TYPE.DATA_ERROR;
                }
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        {
                            FriendInfo[] newList = Json.ToObjectArray<FriendInfo[]>(helpNode["list"]);

                            foreach (FriendInfo help in newList)
                            {
                                help.card.update();
                            }

                            // Stores the whole helper list. Without "validtime" the expiry is set
                            // to the current server time, so getHelperList treats the cache as
                            // valid only while getServerTime still returns that value or less.
                            DataManager.battle.helperMaster = newList;
                            if (helpNode.ContainsKey("validtime") == true)
                            {
                                DataManager.battle.helperValidTime = int.Parse(helpNode["validtime"].ToString());
                            }
                            else
                            {
                                DataManager.battle.helperValidTime = DataManager.getServerTime();
                            }
                        }
                        break;

                    case RES_PROC.OVERRIDE:
                        changed = true;
                        // Same merge as friend OVERRIDE: old helpers whose uid is not received are
                        // kept, then every received helper is appended and its card prepared. The
                        // expiry falls back to the current server time as in REPLACE.
                        FriendInfo[] addList = Json.ToObjectArray<FriendInfo[]>(helpNode["list"]);
                        List<FriendInfo> creList = new List<FriendInfo>();
                        foreach (FriendInfo flist in DataManager.battle.helperMaster)
                        {
                            bool skip = false;
                            foreach (FriendInfo recv in addList)
                            {
                                if (flist.uid == recv.uid)
                                {
                                    skip = true;
                                    break;
                                }
                            }
                            if (skip == true)
                                continue;
                            creList.Add(flist);
                        }
                        foreach (FriendInfo list in addList)
                        {
                            list.card.update();
                            creList.Add(list);
                            // Every received entry is added; a break here kept only the first.
                        }
                        DataManager.battle.helperMaster = creList.ToArray();
                        if (helpNode.ContainsKey("validtime") == true)
                        {
                            DataManager.battle.helperValidTime = int.Parse(helpNode["validtime"].ToString());
                        }
                        else
                        {
                            DataManager.battle.helperValidTime = DataManager.getServerTime();
                        }
                        break;

                    // APPEND and REMOVE for helpers leave the helper list unchanged.
                    case RES_PROC.APPEND:
                        break;


                    case RES_PROC.REMOVE:
                        break;
                }
                break;

            case RES_TYPE.FRIEND_OFFERED_LIST:
                // Offered data must be a dictionary; otherwise DATA_ERROR is returned.
                Dictionary<string, object> offered = node["data"] as Dictionary<string, object>;
                if (offered == null)
                {
                    return RES_TYPE.DATA_ERROR;
                }
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        changed = true;
                        // REPLACE and OVERRIDE both replace the whole offered list; the expiry
                        // changes only when "validtime" is sent.
                        DataManager.user.offeredList = Json.ToObjectArray<FriendInfo[]>(offered["list"]);
                        foreach (FriendInfo card in DataManager.user.offeredList)
                        {
                            card.card.update();
                        }
                        if (offered.ContainsKey("validtime"))
                        {
                            DataManager.user.OfferedListExpire = int.Parse(offered["validtime"].ToString());
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
            case RES_TYPE.USER_PARAM:
                // Only "friend_offered" is read. When present it replaces offeredCount with a
                // fresh object; when absent the old count stays. questEntry and
                // getFriendOfferedList use its validtime and cnt.
                Dictionary<string, object> userParam = node["data"] as Dictionary<string, object>;
                if (userParam == null)
                {
                    return RES_TYPE.DATA_ERROR;
                }
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        changed = true;
                        if (userParam.ContainsKey("friend_offered"))
                        {
                            DataManager.user.offeredCount = new FriendOfferedCount();
                            Json.ToObject(DataManager.user.offeredCount, userParam["friend_offered"]);
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
            case RES_TYPE.RAID_BOSS_LIST:
                var raidList = node["data"] as List<object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        changed = true;
                        if (raidList != null)
                        {
                            // Replaces the raid list, then copies each boss's name from the
                            // character master by boss_eneid. The character master must be loaded
                            // by then, otherwise the assert fires and charaData.name is read from
                            // null.
                            DataManager.raid.raidEventList = Json.ToObjectArray<RaidInfo[]>(raidList);
                            foreach (var raid in DataManager.raid.raidEventList)
                            {
                                int charaID = raid.boss_param.boss_eneid;
                                var charaData = DataManager.chara.get(charaID);
                                DebugUtils.Assert(charaData != null, "レイドボスの情報がCharaInfoにありません");
                                raid.boss_param.name = charaData.name;
                            }
                        }
                        break;
                    case RES_PROC.APPEND:
                        break;
                    case RES_PROC.REMOVE:
                        changed = true;
                        if (raidList != null)
                        {
                            // Builds the result from a copy of the original array and removes
                            // matches from the copy. Iterating the original avoids changing the
                            // collection that is being looped over. Bosses are matched by boss_id.
                            var orignBossList = DataManager.raid.raidEventList;
                            var removeList = Json.ToObjectArray<RaidInfo[]>(raidList);
                            var newList = new List<RaidInfo>(orignBossList);

                            foreach (var boss in orignBossList)
                            {
                                foreach (var remove in removeList)
                                {
                                    if (boss.boss_id == remove.boss_id)
                                    {
                                        newList.Remove(boss);
                                    }
                                }
                            }
                            DataManager.raid.raidEventList = newList.ToArray();
                        }
                        break;
                }
                break;
            case RES_TYPE.GET_CARD_ID:
                if (DataManager.user == null || DataManager.user.player == null)
                    break;
                // Owned card ids as plain integers; when the data is not a list every proc is
                // skipped.
                List<object> faceList = node["data"] as List<object>;
                if (faceList != null)
                {
                    switch (recvProc)
                    {
                        case RES_PROC.REPLACE:
                        case RES_PROC.OVERRIDE:
                            changed = true;
                            // REPLACE and OVERRIDE both replace the whole id array.
                            DataManager.user.player.ownedCard = Json.ToObjectArray<int[]>(faceList);
                            break;

                        case RES_PROC.APPEND:
                            changed = true;
                            int[] addFaceArr = Json.ToObjectArray<int[]>(faceList);
                            if (addFaceArr != null)
                            {
                                if (DataManager.user.player.ownedCard == null)
                                {
                                    DataManager.user.player.ownedCard = addFaceArr;
                                }
                                else
                                {
                                    // Appends only ids that are not yet owned. Example: [5,7] plus
                                    // [7,9] gives [5,7,9]. Contains also sees ids appended earlier
                                    // in this loop, so a duplicate within the incoming array is
                                    // added once.
                                    int idx = DataManager.user.player.ownedCard.Length;
                                    foreach (int face in addFaceArr)
                                    {
                                        if (DataManager.user.player.ownedCard.Contains(face) == false)
                                        {
                                            Array.Resize<int>(ref DataManager.user.player.ownedCard, idx + 1);
                                            DataManager.user.player.ownedCard[idx] = face;
                                            idx++;
                                        }
                                    }
                                }
                            }
                            break;

                        case RES_PROC.REMOVE:
                            break;
                    }//switch
                }
                break;
            case RES_TYPE.TMP_DATA:
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        {
                            changed = true;
                            Dictionary<string, object> tmpData = node["data"] as Dictionary<string, object>;
                            if (tmpData != null)
                            {
                                if (DataManager.user != null && DataManager.user.player != null)
                                {
                                    // REPLACE treats a missing present_cnt or raid_cnt as 0,
                                    // whereas raid_flag is applied only when it is sent.
                                    DataManager.user.player.presentCnt = (tmpData.ContainsKey("present_cnt")) ? int.Parse(tmpData["present_cnt"].ToString()) : 0;
                                }
                                bool raidFlag = false;
                                if (tmpData.ContainsKey("raid_flag"))
                                {
                                    raidFlag = bool.Parse(tmpData["raid_flag"].ToString());
                                    DataManager.raid.changeOpenFlag(raidFlag);
                                }
                                DataManager.raid.numBoss = (tmpData.ContainsKey("raid_cnt")) ? int.Parse(tmpData["raid_cnt"].ToString()) : 0;
                            }
                        }
                        break;
                    case RES_PROC.OVERRIDE:
                        {
                            changed = true;
                            Dictionary<string, object> tmpData = node["data"] as Dictionary<string, object>;
                            if (tmpData != null)
                            {
                                // OVERRIDE changes only what is sent. raid_flag true without
                                // raid_cnt adds one boss: numBoss 2 with {raid_flag:true} becomes
                                // 3, and with {raid_flag:false} stays 2. raid_cnt, when present,
                                // sets the count directly.
                                if (tmpData.ContainsKey("present_cnt") && DataManager.user.player != null)
                                {
                                    DataManager.user.player.presentCnt = int.Parse(tmpData["present_cnt"].ToString());
                                }
                                if (tmpData.ContainsKey("raid_flag"))
                                {
                                    bool raidFlag = bool.Parse(tmpData["raid_flag"].ToString());
                                    DataManager.raid.changeOpenFlag(raidFlag);
                                    if (tmpData.ContainsKey("raid_cnt"))
                                    {
                                        DataManager.raid.numBoss = int.Parse(tmpData["raid_cnt"].ToString());
                                    }
                                    else if (raidFlag == true)
                                    {
                                        DataManager.raid.numBoss++;
                                    }
                                }
                                else if (tmpData.ContainsKey("raid_cnt"))
                                {
                                    DataManager.raid.numBoss = int.Parse(tmpData["raid_cnt"].ToString());
                                }
                            }
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
            case RES_TYPE.PRESENT_LIST:
                if (DataManager.user == null || DataManager.user.player == null)
                    break;
                // Present data needs a player; a non-list data value leaves the list and count
                // unchanged.
                List<object> presentList = node["data"] as List<object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        if (presentList != null)
                        {
                            // presentCnt is recomputed from the list length so the two stay equal
                            // after REPLACE.
                            DataManager.user.player.presentList = Json.ToObjectArray<PresentInfo[]>(presentList);
                            DataManager.user.player.presentCnt = DataManager.user.player.presentList != null ? DataManager.user.player.presentList.Length : 0;
                        }
                        break;
                    case RES_PROC.REMOVE:
                        changed = true;
                        if (presentList != null)
                        {
                            // Removal matches presents by idx against a copy, as with raid bosses,
                            // then recomputes presentCnt. For example 5 presents with 2 listed for
                            // removal leave a count of 3.
                            var orignList = DataManager.user.player.presentList;
                            var removeList = Json.ToObjectArray<PresentInfo[]>(presentList);
                            var newList = new List<PresentInfo>(orignList);

                            foreach (var present in orignList)
                            {
                                foreach (var remove in removeList)
                                {
                                    if (present.idx == remove.idx)
                                    {
                                        newList.Remove(present);
                                    }
                                }
                            }
                            DataManager.user.player.presentList = newList.ToArray();
                            DataManager.user.player.presentCnt = DataManager.user.player.presentList != null ? DataManager.user.player.presentList.Length : 0;
                        }
                        break;
                }
                break;
            case RES_TYPE.GAME_DATA:
                Dictionary<string, object> globals = node["data"] as Dictionary<string, object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        {
                            changed = true;
                            // Each section present in the data replaces its DataManager object
                            // with a fresh one; sections absent from the data keep their previous
                            // objects.
                            if (globals.ContainsKey("global"))
                            {
                                DataManager.gameinfo.settings = new GlobalInfo();
                                Json.ToObject(DataManager.gameinfo.settings, globals["global"]);
                            }
                            if (globals.ContainsKey("raid"))
                            {
                                DataManager.gameinfo.raid = new RaidEvent();
                                Json.ToObject(DataManager.gameinfo.raid, globals["raid"]);
                            }
                            if (globals.ContainsKey("cover"))
                            {
                                DataManager.gameinfo.cover = new CoverEvent();
                                Json.ToObject(DataManager.gameinfo.cover, globals["cover"]);
                            }
                            if (globals.ContainsKey("version"))
                            {
                                DataManager.gameinfo.version = new VersionInfo();
                                Json.ToObject(DataManager.gameinfo.version, globals["version"]);
                            }
                            if (globals.ContainsKey("expup"))
                            {
                                DataManager.gameinfo.expup = new CharaExpUpInfo();
                                Json.ToObject(DataManager.gameinfo.expup, globals["expup"]);
                            }
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
            case RES_TYPE.STONE_CNT:
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        {
                            changed = true;
                            // Here the data is a bare number rather than a dictionary; its text is
                            // parsed into soulStone when a player exists.
                            if (node.ContainsKey("data") && DataManager.user.player != null)
                            {
                                DataManager.user.player.soulStone = int.Parse(node["data"].ToString());
                            }
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
            case RES_TYPE.EVENT_USER_DATA:
                Dictionary<string, object> coverlist = node["data"] as Dictionary<string, object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        {
                            changed = true;
                            if (coverlist != null)
                            {
                                // The previous text is kept before the merge so that an empty or
                                // missing text in the new data does not blank it. Example: old
                                // text "A" with new data lacking text ends as "A".
                                string prevText = string.Empty;
                                if (DataManager.cover != null && DataManager.cover.text != null)
                                    prevText = DataManager.cover.text;
                                Json.ToObject(DataManager.cover, coverlist);
                                // Only REPLACE marks a missing point as -1; OVERRIDE leaves the
                                // earlier point.
                                if (!coverlist.ContainsKey("point") && recvProc == RES_PROC.REPLACE)
                                {
                                    DataManager.cover.point = -1;
                                }
                                if (DataManager.cover.text == null || DataManager.cover.text.Length == 0)
                                {
                                    if (prevText.Length > 0)
                                        DataManager.cover.text = prevText;
                                }
                            }
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
            case RES_TYPE.RAID_USER_DATA:
                Dictionary<string, object> userraid = node["data"] as Dictionary<string, object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        {
                            changed = true;
                            if (userraid != null)
                            {
                                // Replaces the defeat info with a fresh object, so fields missing
                                // from the data fall back to defaults.
                                DataManager.raid.defeatInfo = new RaidDefeatInfo();
                                Json.ToObject(DataManager.raid.defeatInfo, userraid);
                            }
                        }
                        break;
                    case RES_PROC.APPEND:
                    case RES_PROC.REMOVE:
                        break;
                }
                break;
			case RES_TYPE.USER_DECK:
                if (DataManager.user == null || DataManager.user.player == null)
                    break;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                    case RES_PROC.OVERRIDE:
                        {
                            changed = true;
                            var deckNode = node["data"] as Dictionary<string, object>;
                            // Deck data is loaded into a fresh PartyDeck; update receives true
                            // only for REPLACE.
                            DataManager.user.player.deck = new PartyDeck();
                            Json.ToObject(DataManager.user.player.deck, deckNode);
                            DataManager.user.player.deck.update(recvProc == RES_PROC.REPLACE);
                        }
                        break;
                    case RES_PROC.REMOVE:
                        {
                            changed = true;
                            var deckNode = node["data"] as Dictionary<string, object>;
                            // Removes each party index that appears as a key "mainForm" + i, for i
                            // from 0 below JobModeType.MAX. Example: keys mainForm0 and mainForm2
                            // lead to remove(0) and remove(2).
                            for (int i = 0; i < (int)JobModeType.MAX; i++)
                            {
                                if (deckNode.ContainsKey("mainForm" + i) == true)
                                {
                                    DataManager.user.player.deck.remove(i);
                                }
                            }
                        }
                        break;
                }
                break;
            case RES_TYPE.MISSION_LIST:
                var missionList = node["data"] as List<object>;
                // Flagged before the proc switch, and UpdateMission runs after it for every proc,
                // so mission state is recomputed whenever a mission node arrives.
                DataManager.missionlist.isMissionUpdated = true;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        if (missionList != null)
                        {
                            DataManager.missionlist.ClearCurrent(recvType);
                            DataManager.missionlist.UpdateCurrent(recvType, missionList);
                        }
                        break;

                    case RES_PROC.OVERRIDE:
                    case RES_PROC.APPEND:
                        changed = true;
                        if (missionList != null)
                        {
                            DataManager.missionlist.UpdateCurrent(recvType, missionList);
                        }
                        break;

                    case RES_PROC.REMOVE:
                        changed = true;
                        if (missionList != null)
                        {
                            DataManager.missionlist.RemoveCurrent(recvType, missionList);
                        }
                        break;

                    default:
                        break;
                }
                DataManager.missionlist.UpdateMission();
				break;
			case RES_TYPE.ROULETTE_LIST:
                // REPLACE, OVERRIDE and APPEND all hand the list to SetResult; REMOVE clears the
                // casino data, but only when the data is a list.
                var rouretteList = node["data"] as List<object>;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        if (rouretteList != null)
                        {
                            DataManager.casino.SetResult(recvType, rouretteList);
                        }
                        break;

                    case RES_PROC.OVERRIDE:
                    case RES_PROC.APPEND:
                        changed = true;
                        if (rouretteList != null)
                        {
                            DataManager.casino.SetResult(recvType, rouretteList);
                        }
                        break;

                    case RES_PROC.REMOVE:
                        changed = true;
                        if (rouretteList != null)
                        {
                            DataManager.casino.Clear();
                        }
                        break;

                    default:
                        break;
                }
				break;
			case RES_TYPE.PURCHASE_CHECK:
				switch (recvProc) {
					case RES_PROC.REPLACE:
					case RES_PROC.OVERRIDE:
						changed = true;
                        // Replaces the purchase history with a fresh object; APPEND and REMOVE
                        // have no case and change nothing.
                        DataManager.user.purchaseHistory = new PurchaseHistory();
                        Json.ToObject(DataManager.user.purchaseHistory, node["data"]);
					break;
				}
				break;
			case RES_TYPE.REPEAT_MISSION_LIST:
                // Repeat missions arrive as a dictionary, unlike normal missions. REPLACE clears
                // before updating, and UpdateRepeatMission runs after any proc.
                var repMissionList = node["data"] as Dictionary<string, object>;
				DataManager.missionlist.isRepMissionUpdated = true;
                switch (recvProc)
                {
                    case RES_PROC.REPLACE:
                        changed = true;
                        if (repMissionList != null)
                        {
                            DataManager.missionlist.ClearRepeatCurrent(recvType);
                            DataManager.missionlist.UpdateRepeatCurrent(recvType, repMissionList);
                        }
                        break;

                    case RES_PROC.OVERRIDE:
                    case RES_PROC.APPEND:
                        changed = true;
                        if (repMissionList != null)
                        {
                            DataManager.missionlist.UpdateRepeatCurrent(recvType, repMissionList);
                        }
                        break;

                    case RES_PROC.REMOVE:
                        changed = true;
                        if (repMissionList != null)
                        {
                            DataManager.missionlist.RemoveRepeatCurrent(recvType, repMissionList);
                        }
                        break;

                    default:
                        break;
                }
				DataManager.missionlist.UpdateRepeatMission();
                break;
            default:
                break;
        }

        return recvType;
    }

    /// <summary>
    /// サーバーデータのディスパッチ
    /// </summary>
    /// <param name="data">ディスパッチサーバーデータ</param>
    public List<RES_TYPE> dispatchServerData(Dictionary<string, object> data)
    {
        // Returns null when the reply has no "body", so callers test for null before looking for a
        // type. Otherwise it returns the types of all nodes found.
        if (!data.ContainsKey("body"))
        {
            return null;
        }
        return dispatchServerDataReEnt(data["body"], null);
    }

    /// <summary>
    /// Walks nested lists depth-first and adds each dictionary's result to one shared list.
    /// Example: body [{A},[{B},{C}]] yields [A,B,C] in that order. A value that is neither list nor
    /// dictionary logs an error and adds nothing.
    /// </summary>
    List<RES_TYPE> dispatchServerDataReEnt(System.Object data, List<RES_TYPE> res)
    {
        List<RES_TYPE> ret = res == null ? new List<RES_TYPE>() : res;

        if (data is List<object>)
        {
            List<object> node = data as List<object>;
            foreach (var elem in node)
            {
                dispatchServerDataReEnt(elem, ret);
            }
        }
        else if (data is Dictionary<string, object>)
        {
            Dictionary<string, object> node = data as Dictionary<string, object>;
            ret.Add(processServerData(node));
        }
        else
        {
            DebugUtils.LogError("[DispatchServerData] Data Empty!!");
        }

        return ret;
    }

    /// <summary>
    /// Sends a tutorial step with optional names. Example: step 3 and userName "a b" give
    /// "/tutorial?tid=3&amp;name=a%20b". The reply is dispatched whatever its result, then
    /// FinishTutorial runs once the player's tutorial value passes TUTORIAL_FINISHED, and only
    /// after that does the callback run.
    /// </summary>
    public void proceedTutorialWithName(Action<DP_RESULT> resultCallBack, int step, string userName, string heroName) {
        CheckInstance();

        // Only the names are escaped, as data, so "&", "=" and "+" in a name stay in it (EscapeUriString let
        // them through and broke the query). The step is a number.
        string api = "/tutorial?tid=" + step;
        if (userName != null) {
            api = api + "&name=" + Uri.EscapeDataString(userName);
        }
        if (heroName != null) {
            api = api + "&hero=" + Uri.EscapeDataString(heroName);
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            // Reads the tutorial value that dispatch has just written, so this check must follow
            // dispatchServerData.
            if (DataManager.user.player.tutorial > TUTORIAL_FLAG.TUTORIAL_FINISHED)
            {
                TutorialManager.FinishTutorial();
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    /// <summary>
    /// Same flow as proceedTutorialWithName without the name parameters: dispatch, finish the
    /// tutorial if the step is past TUTORIAL_FINISHED, then call back.
    /// </summary>
    public void proceedTutorial(Action<DP_RESULT> resultCallBack, int step) {
        CheckInstance();

        string api = "/tutorial?tid=" + step;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            if (DataManager.user.player.tutorial > TUTORIAL_FLAG.TUTORIAL_FINISHED)
            {
                TutorialManager.FinishTutorial();
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void checkDayProceed(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();
        // The provider builds this request itself; the reply is dispatched regardless of its
        // result code.
        StartCoroutine(_provider.checkDayProceed(data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }));
    }

    /// <summary>
    /// Skips CheckInstance and reads _provider directly, so it fails if Awake has not run.
    /// </summary>
    public bool isNeedRelogin()
    {
        return _provider.isNeedRelogin();
    }


    /// <summary>
    /// Full reload of user data. After dispatch it clears the new-campaign-quest list and both
    /// new-mission lists, so any entries the reload itself recorded are dropped. Finished quests
    /// are checked only when the reply has "finished_quest".
    /// </summary>
    public void updateAllData(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        string api = "/user/all_data";

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            DataManager.quest.clearNewChampaignQuestList();
            DataManager.missionlist.ClearNewMissionList(MissionType.NormalMission);
            DataManager.missionlist.ClearNewMissionList(MissionType.EventMission);
            if (result.ContainsKey("finished_quest"))
            {
                DataManager.quest.CheckQuestFinished(result["finished_quest"]);
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void updateUserFlag(Action<DP_RESULT> resultCallBack, USER_FLAGS flag)
    {
        CheckInstance();
        // The bit is set locally before the request and is not reverted if the call fails. The
        // whole mask is sent: clientFlag 5 with flag 2 sends "flag=7".
        DataManager.user.player.clientFlag |= (int)flag;

        string api = "/user/set_flag?flag=" + DataManager.user.player.clientFlag;

        StartCoroutine(_provider.callAPIErrorIgnore(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }));
    }

    public void updateOptionFlag(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();
        // Sends the player's current optionFlag, so the caller must change that value before
        // calling.
        string api = "/user/set_option?flag=" + DataManager.user.player.optionFlag;

        StartCoroutine(_provider.callAPIErrorIgnore(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }));
    }

    public void getHelperList(Action<DP_RESULT> resultCallBack)  
    {
        CheckInstance();

        // Uses the cache while helperMaster exists and helperValidTime is not earlier than the
        // current server time. Even then, the cache is kept only when updateHelperList yields more
        // than HelperMinimum helpers; for example with a minimum of 3, four helpers skip the
        // request and three fetch again.
        if (DataManager.battle.helperMaster != null
            && DataManager.battle.helperValidTime >= DataManager.getServerTime())
        {
            DataManager.battle.updateHelperList();
            if (DataManager.battle.helper.Length > DataManager.battle.HelperMinimum)
            {
                resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
                return;
            }
        }

        StartCoroutine(_provider.callAPI("/user/help", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                List<RES_TYPE> processTypeList = dispatchServerData(result);
                // An OK reply counts as found only when a HELP_LIST node was dispatched. Otherwise
                // the result becomes ERR_NOT_FOUND and the current helper array is cleared.
                if (processTypeList != null && processTypeList.Contains(RES_TYPE.HELP_LIST))
                {
                    DataManager.battle.updateHelperList();
                }
                else
                {
                    ret = DP_RESULT.ERR_NOT_FOUND;
                    DataManager.battle.helper = null;
                }
            }

            resultCallBack(ret);
        }, null, ErrorRetry.Normal));
    }


    public void getTreasure(Action<DP_RESULT> resultCallBack, QuestType questType, int questID)
    {
        CheckInstance();
        // The quest is entered before the request is sent, so quest state refers to questID even
        // if the call fails.
        DataManager.quest.enterQuest(questID);

        string api = "/quest/treasure?type=" + (int)questType + "&qid=" + questID;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);

                ItemDetail treasure = null;
                if (result.ContainsKey("treasure"))
                {
                    treasure = new ItemDetail();
                    Json.ToObject(treasure, result["treasure"]);
                }
                // Set on every OK reply, to null when "treasure" is absent, so an earlier route
                // treasure never carries over.
                DataManager.map.lastRouteTreasure = treasure;
            }

            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }



    /// <summary>
    /// Builds the quest entry request. During the tutorial only the player's tutorial step is sent,
    /// and questType, questID and helperID are not used. Otherwise "oc=1" is added when
    /// offeredCount is missing or expired. Example:
    /// "/quest/entry?type=1&amp;qid=100&amp;fid=5&amp;oc=1&amp;pt=0". "pt" is always appended last.
    /// </summary>
    public void questEntry(Action<DP_RESULT> resultCallBack, QuestType questType, int questID, int helperID, int partyIdx = 0)
    {
        CheckInstance();

        string api = string.Empty;
        if (SequenceManager.IsTutorial() == true) {
            api = "/tutorial/entry?tid=" + DataManager.user.player.tutorial;
        } else {
            api = "/quest/entry?type=" + (int)questType + "&qid=" + questID + "&fid=" + helperID;

            // 定期的にお気に入り一覧を更新
            // ヘルパーとは別
            if (DataManager.user.offeredCount == null
                || DataManager.getServerTime() > DataManager.user.offeredCount.validtime)
            {
                api += "&oc=1";
            }
        }
        //　パーティ生成できる拡張に入ってること前提なので
        //　パーティインデックスをつけることとする。
        api += "&pt=" + partyIdx;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
                // The result of the entry parse replaces the API result, so a missing battleInfo
                // turns an OK into ERR_BATTLE_ENTRY_FAILURE, and the entry ends there.
                ret = processBattleEntry(result);
                if (ret != DP_RESULT.OK) { resultCallBack(ret); return; }

                // 受領可能なバトルの挑戦回数、連続回数を取得
                QuestCurrent currentQuest = DataManager.quest.findCurrent(questID);
                // When the quest is not found, tryCount and waveMax keep the values left by the
                // previous battle.
                if (currentQuest != null)
                {
                    DataManager.battle.tryCount = currentQuest.continue_count;
                    DataManager.battle.waveMax = currentQuest.wave;
                }

                // Reset before reading so that a reply without "drama" does not reuse an earlier
                // battle's drama.
                DataManager.battle.drama = null;
                if (result.ContainsKey("drama"))
                {
                    DataManager.battle.drama = new daDrama();
                    Json.ToObject(DataManager.battle.drama, result["drama"]);
                }

                // Defaults to the current server time when the reply has no refill time.
                int recoveryTime = DataManager.getServerTime();
                if (result.ContainsKey("stmRefillTime"))
                {
                    recoveryTime = int.Parse(result["stmRefillTime"].ToString());
                }

                DataManager.user.player.stmRefillTime = recoveryTime;
                // These two steps run last, after processBattleEntry has filled the enemy set and
                // battle fields that battle.start works with.
                DataManager.quest.enterQuest(questID);
                DataManager.battle.start(BattleMode.Quest);
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }


    public void raidEntry(Action<DP_RESULT> resultCallBack, int bossID, int power, int helperID, int partyIdx)
    {
        CheckInstance();

        // Example: bossID 4, power 2, helperID 9 and partyIdx 1 give
        // "/raid/entry?bid=4&use=2&fid=9&pt=1".
        string api = "/raid/entry?bid=" + bossID + "&use=" + power + "&fid=" + helperID;
        //　パーティ生成できる拡張に入ってること前提なので
        //　パーティインデックスをつけることとする。
        api += "&pt=" + partyIdx;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
                // As in questEntry, a reply without a usable battleInfo fails the entry.
                ret = processBattleEntry(result);
                if (ret != DP_RESULT.OK) { resultCallBack(ret); return; }

                DataManager.battle.drama = null;
                if (result.ContainsKey("drama"))
                {
                    DataManager.battle.drama = new daDrama();
                    Json.ToObject(DataManager.battle.drama, result["drama"]);
                }

                // A raid is not tied to a quest, so -1 is passed as the entered quest id before
                // the raid battle starts.
                DataManager.quest.enterQuest(-1);
                DataManager.battle.start(BattleMode.RaidBoss);
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }
    /// <summary>
    /// Applies a battle entry reply. battleInfo must contain "eneset", "chara" and "timestamp";
    /// otherwise it returns ERR_BATTLE_ENTRY_FAILURE and leaves battle state as it was. On success
    /// it loads the enemy set, applies character nodes through dispatch, copies the remaining
    /// battleInfo fields into DataManager.battle, rebuilds conditions, refreshes the selected
    /// helper and registers the enemy list.
    /// </summary>
    DP_RESULT processBattleEntry(Dictionary<string, object> result)
    {
        DP_RESULT ret = DP_RESULT.ERR_BATTLE_ENTRY_FAILURE;

        if (result.ContainsKey("battleInfo"))
        {
            Dictionary<string, object> battleInfo = result["battleInfo"] as Dictionary<string, object>;
            if (battleInfo.ContainsKey("eneset")
                && battleInfo.ContainsKey("chara")
                && battleInfo.ContainsKey("timestamp"))
            {
                //キャラクター情報はデータベース情報と同じ構造になっているため、デコード方法を変える必要がある
                string eneset = battleInfo["eneset"].ToString();
                string chara = battleInfo["chara"].ToString();
                string timestamp = battleInfo["timestamp"].ToString();

                // eneset and chara are JSON text nested inside the reply. They are removed from
                // the same dictionary that result["battleInfo"] refers to, so the Json.ToObject
                // below does not map these strings onto battle fields.
                battleInfo.Remove("eneset");
                battleInfo.Remove("chara");

                // The nested text is deserialized a second time to get real objects before it is
                // mapped to EnesetList entries.
                object eneData = MiniJSON.Json.Deserialize(eneset);
                DataManager.battle.eneset = MiniJSON.Json.ToObjectArray<EnesetList[]>(eneData);

                // Wrapping the text as {"body": ...} lets dispatchServerData apply it like any
                // reply body. For example, a chara value of [{...}] is processed node by node.
                string charaData = "{\"body\":" + chara + "}";
                var nodedata = MiniJSON.Json.Deserialize(charaData) as Dictionary<string, object>;
                dispatchServerData(nodedata);

                // Fills DataManager.battle from what is left of battleInfo, which includes the id
                // passed to SetEnemyList below.
                Json.ToObject(DataManager.battle, result["battleInfo"]);

                // Cleared first, so a battle without conditions does not keep the previous
                // battle's conditions.
                DataManager.battle.condition = null;
                if (battleInfo.ContainsKey("conditions") && battleInfo["conditions"] != null)
                {
                    var condData = battleInfo["conditions"].ToString();
                    // Conditions are also nested JSON text. They are parsed into the intermediate
                    // daBattleCondition_ and then converted into the daBattleCondition that battle
                    // uses.
                    object data = MiniJSON.Json.Deserialize(battleInfo["conditions"].ToString());
                    if (data != null)
                    {
                        var battleCond = new daBattleCondition_();
                        DataManager.battle.condition = new daBattleCondition();

                        Json.ToObject(battleCond, data);
                        battleCond.ToObject(DataManager.battle.condition);
                    }
                }
                // クエスト中に親密度が上がっている可能性があるので
                // ヘルプ情報を更新する
                // サーバーのやり方が違うので、ここで
                // 代理呼び出しを更新してやるしかない。
                if (DataManager.battle.selectedHelper != null)
                {
                    // Looks for the selected helper's uid in the friend list first and falls back
                    // to helperMaster. Within each list the last matching entry wins, because the
                    // loops do not break.
                    int helperID = DataManager.battle.selectedHelper.uid;
                    FriendInfo furendInfo = null;
                    if (DataManager.user.friendList != null)
                    {
                        foreach (FriendInfo finfo in DataManager.user.friendList)
                        {
                            if (helperID == finfo.uid)
                            {
                                furendInfo = finfo;
                            }
                        }
                    }
                    if (furendInfo == null && DataManager.battle.helperMaster != null)
                    {
                        foreach (FriendInfo finfo in DataManager.battle.helperMaster)
                        {
                            if (helperID == finfo.uid)
                            {
                                furendInfo = finfo;
                            }
                        }
                    }

                    if (furendInfo != null)
                    {
                        // 代理は変化していないが
                        // 内部情報が異なっている可能性があるため
                        // 更新しておく。
                        DataManager.battle.selectedHelper = furendInfo;
                    }
                }

                // Runs last, after DataManager.battle has been filled, because it reads battle.id
                // and the eneset loaded above.
                BattleDataManager.SetEnemyList(DataManager.battle.id, DataManager.battle.eneset);
                ret = DP_RESULT.OK;
            }
        }
        return ret;
    }


    public void battleReady(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        // Only reports the server's result code; the reply is not dispatched.
        StartCoroutine(_provider.callAPI("/quest/ready", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void setRaidRecord(Action<DP_RESULT> resultCallBack, int bossID)
    {
        CheckInstance();
        string api = "/raid/record?bid=" + bossID;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);

                // A fresh record is built on OK. A missing "result" becomes an empty string, a
                // missing "title" the localized default title, and a missing "text" leaves
                // defeatBonus at the new record's default.
                DataManager.raid.record = new RaidRecord();
                if (result.ContainsKey("result")) {
                    DataManager.raid.record.result = result["result"] as string;
                } else {
                    DebugUtils.LogError("レイドボス撃破時の内訳詳細情報がありません");
                    DataManager.raid.record.result = string.Empty;
                }
                if (result.ContainsKey("title")) {
                    DataManager.raid.record.title = result["title"] as string;
                } else {
                    DebugUtils.LogError("レイドボス撃破時の報酬合計情報がありません");
                    DataManager.raid.record.title = Localization.instance.Get("ID_UI_BOSS_DEFEAT_REWARD");
                }
                if (result.ContainsKey("text")) {
                    DataManager.raid.record.defeatBonus = result["text"] as string;
                }
            }

            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void callRaidRescue(Action<DP_RESULT> resultCallBack, int bossID, int[] memberList)
    {
        CheckInstance();
        // Each member id becomes its own "fid" parameter; for example bossID 3 and [10,11] give
        // "/raid/call?bid=3&fid=10&fid=11". A null list sends only bid.
        string api = "/raid/call?bid=" + bossID;
        if (memberList != null)
        {
            foreach (int id in memberList)
            {
                api = api + "&fid="+ id;
            }
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);

            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void updateRaidInfo(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        // Refreshes raid bosses through dispatch, using ErrorRetry.Normal rather than Infinite.
        StartCoroutine(_provider.callAPI("/raid/list", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);

        }, null, ErrorRetry.Normal));
    }

    public void setMissionRecord(Action<DP_RESULT> resultCallBack, int missionID)
    {
        CheckInstance();
        // Mission reward request; the reply is dispatched only on OK, so failed claims leave
        // mission state untouched.
        string api = "/mission/get_reward?mission_id=" + missionID;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
            }

            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

	public void setRepeatMissionRecord(Action<DP_RESULT> resultCallBack, int missionId, int type, int crnt, int limit_time)
	{
		CheckInstance();
		// All four values are appended as plain numbers; for example id 2, type 1, crnt 5 and
		// limit_time 0 give "mission_id=2&type=1&crnt=5&limit_time=0".
		string api = "/repeat_mission/get_reward?mission_id=" + missionId + "&type=" + type + "&crnt=" + crnt + "&limit_time=" + limit_time;
	
		StartCoroutine(_provider.callAPI(api, data =>
			{
				Dictionary<string, object> result = data as Dictionary<string, object>;
				DP_RESULT ret = getAPIResult(result);
				if (ret == DP_RESULT.OK)
				{
					dispatchServerData(result);
				}
				
				resultCallBack(ret);
				
			}, null, ErrorRetry.Infinite));
	}

    /// <summary>
    /// Builds battle results by comparing the player snapshot from before the request with
    /// DataManager.user.player after dispatch, so dispatch must already have run. The result is
    /// stored in DataManager.battle.earning and returned.
    /// </summary>
    daBattleEarning processBattleEarning(System.Object data, PlayerInfo playerPrev)
    {
        Dictionary<string, object> result = data as Dictionary<string, object>;

        daBattleEarning earning = new daBattleEarning();
        if (result.ContainsKey("earns"))
        {
            Json.ToObject(earning, result["earns"]);
        }
        if (result.ContainsKey("recovery_val"))
        {
            earning.recoverAP = int.Parse(result["recovery_val"].ToString());
        }

        // Set only when quest_reward is the AP item; it is subtracted from nowMoney below.
        int ap = 0;
        if (result.ContainsKey ("quest_reward"))
        {
            ItemDetail itemDetail = new ItemDetail();
            Json.ToObject(itemDetail, result["quest_reward"]);
            if (itemDetail.id == (int)ITEMLIST.AP)
            {
                ap = itemDetail.val;
            }
        }

        // プレイヤー情報・・レベル系のみ
        earning.prevLv = playerPrev.lv;
        earning.nowLv = DataManager.user.player.lv;
        earning.prevFriendMax = playerPrev.friendMax;
        earning.nowFriendMax = DataManager.user.player.friendMax;

        int pe = playerPrev.disp_exp;
        int pn = playerPrev.next_exp;
        int nowexp = DataManager.user.player.disp_exp;
        int nownx = DataManager.user.player.next_exp;
        // A next_exp of 0 is treated as 1 to avoid dividing by zero, and the ratios are capped at
        // 1. Example: exp 150 with next 100 shows 1.0; exp 30 with next 0 shows 1.0.
        // expToNext is 0 when next_exp is 0 (the top level).
        if (nownx == 0)
            nownx = 1;
        if (pn == 0)
            pn = 1;
        earning.nowExpRate = (float)nowexp / nownx;
        earning.prevExpRate = (float)pe / pn;
        // For a non-zero next_exp the value is the remaining experience: disp_exp 30 with next_exp
        // 100 gives 70.
        earning.expToNext = DataManager.user.player.next_exp == 0 ? 0 : nownx - nowexp;
        if (earning.nowExpRate > 1.0f)
            earning.nowExpRate = 1.0f;
        if (earning.prevExpRate > 1.0f)
            earning.prevExpRate = 1.0f;

        earning.prevStamina = playerPrev.staminaMax;
        earning.nowStamina = DataManager.user.player.staminaMax;
        earning.prevCost = playerPrev.costMax;
        earning.nowCost = DataManager.user.player.costMax;

        earning.prevMoney = playerPrev.money;
        // Example: the player now has 1000 and the quest reward was 50 AP, so nowMoney shows 950.
        earning.nowMoney = DataManager.user.player.money - ap; //探索によるおまけのAP分は除算する

        int paramIndex = 0;
        // Uses the pre-battle snapshot's form at battle.partyIdx, so the members are those who
        // actually fought even if the reply changed the forms.
        PartyForm playerPrevForm = playerPrev.forms[DataManager.battle.partyIdx];
        // The array is sized for every slot. Example: main [a,-1,b] and sub [c,-1] allocate 5
        // entries, fill 3 and are resized to 3 after the loops.
        int numOfMember = playerPrevForm.mainForm.Length + playerPrevForm.subForm.Length;
        earning.chara = new CharaResultInfo[numOfMember];

        foreach (long idx in playerPrevForm.mainForm)
        {
            if (idx != -1)
            {
                CardInfo newCard = DataManager.user.player.GetCardInfoByIndex(idx);
                if (newCard != null)
                {
                    earning.chara[paramIndex] = new CharaResultInfo();
                    earning.chara[paramIndex].Create(playerPrev.GetCardInfoByIndex(idx), newCard);
                    checkNewBondQuest(ref earning.chara[paramIndex]);
                }
                paramIndex++;
            }
        }
        foreach (long idx in playerPrevForm.subForm)
        {
            if (idx != -1)
            {
                CardInfo newCard = DataManager.user.player.GetCardInfoByIndex(idx);
                if (newCard != null)
                {
                    earning.chara[paramIndex] = new CharaResultInfo();
                    earning.chara[paramIndex].Create(playerPrev.GetCardInfoByIndex(idx), newCard);
                    checkNewBondQuest(ref earning.chara[paramIndex]);
                }
                paramIndex++;
            }
        }
        //一度確保した配列サイズを最小のものにする(合成関係で死んだカードの情報は生成されないため)
        Array.Resize(ref earning.chara, paramIndex);

        DataManager.battle.earning = earning;
        return earning;
    }



    /// <summary>
    /// Clears newOpenedQuest, then scans the character quest differences. A difference counts when
    /// its episode id equals the character id and its flags list that character above level 1. The
    /// inner break stops only the flag loop, so the last matching difference wins.
    /// </summary>
    void checkNewBondQuest(ref CharaResultInfo info)
    {
        var diffs = DataManager.quest.getCharaQuestDiff();
        info.newOpenedQuest = null;
        foreach (QuestDigest diff in diffs)
        {
            EpisodeDesc desc = DataManager.episode.getEpisodeDesc(diff.quest_id);

            if (desc.id == info.charaID)
            {
                if (diff.flag != null && diff.flag.chara != null)
                {
                    for (int i = 0; i < diff.flag.chara.Length; i++)
                    {
                        if (diff.flag.chara[i].cid == info.charaID && diff.flag.chara[i].lv > 1)
                        {
                            info.newOpenedQuest = diff;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void battleResult(Action<DP_RESULT, daBattleEarning> resultCallBack, BattleResult battleResult, string exInfo, int battleTime)
    {
        // Shorthand with no loss time ("0.0") and both finish flags false.
        this.battleResult(resultCallBack, battleResult, "0.0", false, false, exInfo, battleTime);
    }
    public void battleResult(Action<DP_RESULT, daBattleEarning> resultCallBack, BattleResult battleResult, string lossTime, bool noDeadFinish, bool skillFinish, string exInfo, int battleTime)
    {
        CheckInstance();
        // The battle mode chosen here decides whether the quest or the raid result endpoint is
        // called.
        BattleMode mode = DataManager.battle.getBattleMode();
        // サーバー通信中に無くなるので保存しておく
        PlayerInfo playerPrev = DataManager.user.player.DeepCopy();
        daBattleEarning earning = null;

        WWWForm resultForm = new WWWForm();

        if (BattleMode.Quest == mode)
        {

            int questId = 0;
            if (DataManager.quest != null && DataManager.quest.lastPlayedQuest != null)
            {
                questId = DataManager.quest.lastPlayedQuest.quest_id;
            }

            // The base query holds qid, the BattleResult's integer value and battleTime. Only a
            // WIN appends time, d and s, where d and s are 1 or 0 from the two flags.
            string api = "/quest/result?qid=" + questId + "&res=" + (int)battleResult + "&bt=" + battleTime;
            if (battleResult == BattleResult.WIN)
            {
                api += "&time=" + lossTime + "&d=" + (noDeadFinish ? 1 : 0) + "&s=" + (skillFinish ? 1 : 0);
            }

            // "cc" is sent only for a positive tryCount, while "wc" is sent for any waveMax of 0
            // or more.
            if (DataManager.battle.tryCount > 0)
            {
                api += "&cc=" + DataManager.battle.tryCount;
            }

            if (DataManager.battle.waveMax >= 0)
            {
                api += "&wc=" + DataManager.battle.waveMax;
            }

            api += "&wn=" + DataManager.battle._BattleWave.Value;

            // These three fields always go out empty; "mission" is added only for non-empty
            // exInfo.
            resultForm.AddField("ch", string.Empty);
            resultForm.AddField("eh", string.Empty);
            resultForm.AddField("ec", string.Empty);
            if (exInfo != null && exInfo.Length > 0)
            {
                resultForm.AddField("mission", exInfo);
            }

            StartCoroutine(_provider.callAPI(api, data =>
            {
                Dictionary<string, object> result = data as Dictionary<string, object>;
                DP_RESULT ret = getAPIResult(result);

                if (ret == DP_RESULT.OK)
                {
                    // Fever mode is set before dispatch; processBattleEarning then runs after
                    // dispatch so the updated player can be compared with playerPrev.
                    if (result.ContainsKey("fever"))
                        DataManager.cover.setFeverMode(result["fever"].ToString());

                    dispatchServerData(result);
                    earning = processBattleEarning(result, playerPrev);
                    if (result.ContainsKey("raid"))
                    {
                        var raidResult = result["raid"] as Dictionary<string, object>;
                        // The owned boss is recorded only when boss_eneid is present, and then
                        // "lv" is read from the same dictionary.
                        if (raidResult.ContainsKey("boss_eneid"))
                        {
                            int bossID = int.Parse(raidResult["boss_eneid"].ToString());
                            int level = int.Parse(raidResult["lv"].ToString());
                            DataManager.raid.setOwnedBoss(bossID, level);
                        }
                    }

                    if (result.ContainsKey("quest_reward") && DataManager.quest.lastPlayedQuest != null)
                    {
                        ItemDetail rewardItem = new ItemDetail();
                        Json.ToObject(rewardItem, result["quest_reward"]);
                        // The treasure box comes from the last played quest's reward data, not
                        // from the reply.
                        rewardItem.treasure = DataManager.quest.lastPlayedQuest.reward_data.box;
                        DataManager.quest.lastPlayedQuest.reward = rewardItem;
                    }
                    // Reset on every OK result, so the flag reflects only this reply's
                    // "campaign_present".
                    DataManager.quest.hasCampaignPresent = false;
                    if (result.ContainsKey("campaign_present"))
                    {
                        DataManager.quest.hasCampaignPresent = true;
                    }
                    // Leaving the quest is the last step, after earnings and rewards are stored.
                    DataManager.quest.exitQuest(battleResult);
                }
                // earning stays null when the result is not OK.
                resultCallBack(ret, earning);

            }, resultForm, ErrorRetry.Infinite));


        }
        else if (BattleMode.RaidBoss == mode)
        {

            // Example: boss_id 8 and damage 1200 give "/raid/result?bid=8&res=…&damage=1200",
            // followed by one "t" parameter for each treasure owner index in order.
            string api = "/raid/result?bid=" + DataManager.raid.execCurrent.boss_id + "&res=" + (int)battleResult + "&damage=" + DataManager.battle.raidDamage;

            if (DataManager.battle.treasureOwnerIndex != null)
            {
                int[] idxArr = DataManager.battle.treasureOwnerIndex.ToArray();

                if (idxArr != null)
                {
                    for (int i = 0; i < idxArr.Length; i++)
                    {
                        api += "&t=" + idxArr[i];
                    }
                }
            }

            if (exInfo != null && exInfo.Length > 0)
            {
                resultForm.AddField("mission", exInfo);
            }

            StartCoroutine(_provider.callAPI(api, data =>
            {
                Dictionary<string, object> result = data as Dictionary<string, object>;
                DP_RESULT ret = getAPIResult(result);

                if (ret == DP_RESULT.OK)
                {
                    if (result.ContainsKey("fever"))
                        DataManager.cover.setFeverMode(result["fever"].ToString());

                    dispatchServerData(result);
                    earning = processBattleEarning(result, playerPrev);
                }
                resultCallBack(ret, earning);

            }, resultForm, ErrorRetry.Infinite));

        }
        else
        {
            // Neither request nor callback happens in this branch, so a caller waiting for the
            // callback is never notified.
            DebugUtils.Assert(false, "Invalid Battle Mode");
        }
    }

    public void playerRename(Action<DP_RESULT> resultCallBack, string userName, string heroName)
    {
        CheckInstance();

        string api = "/user/rename";
        // Example: only heroName "x" gives "/user/rename?hero=x"; both names give
        // "?name=a&hero=b".
        bool first = true;
        // The query starts with "?" for the first parameter that is present and uses "&" after it.
        // With neither name, the bare path is called. Names are escaped as data (EscapeUriString let "&"
        // and "=" through and broke the query).
        if (userName != null || heroName != null) {
            if (userName != null) {
                api = api + "?name=" + Uri.EscapeDataString(userName);
                first = false;
            }
            if (heroName != null) {
                api = api + (first ? "?" : "&");
                api = api + "hero=" + Uri.EscapeDataString(heroName);
            }
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void battleContinue(Action<DP_RESULT> resultCallBack, int qid, int bid, ITEMUSE_TYPE type)
    {
        CheckInstance();

        // Ids of -1 are left out; qid 5 and bid -1 give "/user/continue?type=N&qid=5", where N is
        // the ITEMUSE_TYPE value.
        string api = "/user/continue?" +
                     "type=" + (int)type +
                     (qid != -1 ? "&qid=" + qid : string.Empty) +
                     (bid != -1 ? "&bid=" + bid : string.Empty);


        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void recoverAP(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int useItemID)
    {
        CheckInstance();

        // item_id is sent only for USE_ITEM, and the reply is dispatched only on OK.
        string api = "/user/recover_ap?" +
                    "type=" + (int)type;
        if (type == ITEMUSE_TYPE.USE_ITEM)
        {
            api += "&item_id=" + useItemID;
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
               dispatchServerData(result);
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void recoverBP(Action<DP_RESULT> resultCallBack, ITEMUSE_TYPE type, int itemId)
    {
        CheckInstance();

        // Same pattern as recoverAP: item_id only for USE_ITEM, and dispatch only on OK.
        string apiItemId = string.Empty;
        if (type == ITEMUSE_TYPE.USE_ITEM)
        {
            apiItemId = "&item_id=" + itemId.ToString();
        }

        string api = "/user/recover_bp?" +
            "type=" + (int)type + apiItemId;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
               dispatchServerData(result);
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void execGacha(Action<DP_RESULT> resultCallBack, string param, string apiString)
    {
        CheckInstance();

        string api = string.Empty;
        // If param contains "tutorial=1" anywhere, the tutorial endpoint is called with the
        // player's step and apiString is not used. Otherwise the path is "/" + apiString + "?" +
        // param.
        if (param.IndexOf("tutorial=1") >= 0)
        {
            api = "/tutorial?tid=" + DataManager.user.player.tutorial;
        }
        else
        {
            api = "/" + apiString + "?" + param;
        }


        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);

                if (result.ContainsKey("present_card_list"))
                {
                    List<object> nodeNewCardList = result["present_card_list"] as List<object>;
                    // A new reward list is opened for each reply that has present_card_list. An
                    // entry without "cid" is skipped; "type" defaults to 0 and "is_new" to false.
                    SeqReward.CreateNewCardList();
                    foreach (Dictionary<string, object> card in nodeNewCardList)
                    {
                        if (card.ContainsKey("cid"))
                        {
                            int cardId = int.Parse(card["cid"].ToString());
                            int newCardType = 0;
                            if (card.ContainsKey("type"))
                            {
                                newCardType = int.Parse(card["type"].ToString());
                            }

                            bool isNew = false;
                            if (card.ContainsKey("is_new"))
                            {
                                isNew = bool.Parse(card["is_new"].ToString());
                            }

                            SeqReward.AddCardList(new CardInfo(cardId, (CardType)newCardType) { is_new = isNew });
                        }
                    }
                }
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void execCompose(Action<DP_RESULT> resultCallBack, long baseidx, long[] materials, int expup_id)
    {
        CheckInstance();

        // The base card is deep-copied before the request so it can be compared with the card
        // written by dispatch.
        CardInfo before = DataManager.user.player.GetCardInfoByIndex(baseidx).DeepCopy();
        string api = string.Empty;
        if (SequenceManager.IsTutorial() == true)
        {
            api = "/tutorial?tid=" + DataManager.user.player.tutorial;
        }
        else
        {
            DebugUtils.Assert(baseidx != 0, "無効なCardIndexが指定されました:" + baseidx);
            // Example: baseidx 12, materials [3,4] and expup_id 0 give
            // "/card/compose?ba=12&mt=3&mt=4&expup_id=0". During the tutorial only the tutorial
            // step is sent.
            api = "/card/compose?ba=" + baseidx;

            foreach (long mt in materials)
            {
                DebugUtils.Assert(mt != 0, "無効なCardIndexが指定されました:" + mt);
                api = api + "&mt=" + mt;
            }
            api = api + "&expup_id=" + expup_id;
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);

                // The card is looked up again after dispatch so that after holds the server's
                // updated values. successMode is 0 when the reply has no "success".
                CardInfo after = DataManager.user.player.GetCardInfoByIndex(baseidx);
                CharaResultInfo compInfo = new CharaResultInfo();
                compInfo.Create(before, after);
                checkNewBondQuest(ref compInfo);
                if (result.ContainsKey("success"))
                {
                    compInfo.successMode = int.Parse(result["success"].ToString());
                }
                else
                {
                    compInfo.successMode = 0;
                }

                DataManager.user.player.composeInfo = compInfo;
                DataManager.user.player.SetCardInfo(after);
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void setParties(Action<DP_RESULT> resultCallBack, int mainIdx, PartyForm[] forms, long[] lockCards, long[] unlockCards, string changeWeaponInfo)
    {
        CheckInstance();
        string api = string.Empty;
        // The tutorial branch sends only the step and returns; mainIdx, forms and the card lists
        // are not used.
        if (SequenceManager.IsTutorial() == true)
        {
            api = "/tutorial?tid=" + DataManager.user.player.tutorial;
            StartCoroutine(_provider.callAPI(api, data =>
            {
                Dictionary<string, object> result = data as Dictionary<string, object>;
                DP_RESULT ret = getAPIResult(result);
                dispatchServerData(result);
                resultCallBack(ret);
            }, null, ErrorRetry.Infinite));
            return;
        }
        else
        {
            api = "/user/parties?pt=" + mainIdx;
        }


        WWWForm changes = new WWWForm();

        // Loops over the player's current forms, so forms must have at least that many entries,
        // and each array at least as many slots as the stored one. The main party is always sent;
        // any other party is sent only when some slot differs.
        for (int i = 0; i < DataManager.user.player.forms.Length; i++) {
            bool changed = false;

            PartyForm opti = DataManager.user.player.GetPartyForm(i);

            PartyForm form = forms[i];

            // WWWFormの中身は新しい値だけを入れるようにする。
            if (i == mainIdx) {
                changed = true;
            } else {
                for (int ofset = 0; ofset < opti.mainForm.Length; ofset++) {
                    if (opti.mainForm[ofset] != form.mainForm[ofset]) {
                        changed = true;
                        break;
                    }
                }
                for (int ofset = 0; ofset < opti.subForm.Length; ofset++) {
                    if (opti.subForm[ofset] != form.subForm[ofset]) {
                        changed = true;
                        break;
                    }
                }
                for (int ofset = 0; ofset < opti.supMainForm.Length; ofset++) {
                    if (opti.supMainForm[ofset] != form.supMainForm[ofset]) {
                        changed = true;
                        break;
                    }
                }
                for (int ofset = 0; ofset < opti.supSubForm.Length; ofset++) {
                    if (opti.supSubForm[ofset] != form.supSubForm[ofset]) {
                        changed = true;
                        break;
                    }
                }
            }

            if (changed == true) {
                // A main form that starts with -1 is sent as a single "m" + i value of "-1", and
                // its sub and supporter fields are not sent at all.
                if (form.mainForm[0] == -1) {
                    changes.AddField("m" + i, "-1");
                } else {

                    // Main and sub slots of -1 are left out: main [7,-1,9] for party 1 adds m1=7
                    // and m1=9. Supporter slots are all sent, -1 included.
                    foreach (long mainCard in form.mainForm) {
                        DebugUtils.Assert(mainCard != 0, "無効なCardIndexが指定されました:" + mainCard);
                        if (mainCard != -1) {
                            changes.AddField("m" + i, mainCard.ToString());
                        }
                    }

                    foreach (long subCard in form.subForm) {
                        DebugUtils.Assert(subCard != 0, "無効なCardIndexが指定されました:" + subCard);
                        if (subCard != -1) {
                            changes.AddField("s" + i, subCard.ToString());
                        }
                    }

                    foreach (long supSubCard in form.supMainForm) {
                        DebugUtils.Assert(supSubCard != 0, "무효인 CardIndex로 지정되었습니다:" + supSubCard);
                        changes.AddField("sm" + i, supSubCard.ToString());
                    }

                    foreach (long supSubCard in form.supSubForm) {
                        DebugUtils.Assert(supSubCard != 0, "무효인 CardIndex로 지정되었습니다:" + supSubCard);
                        changes.AddField("ss" + i, supSubCard.ToString());
                    }
                }
            }
        }

        // Lock and unlock ids of -1 are skipped; each other id becomes a repeated "lk" or "ul"
        // field.
        if (lockCards != null)
        {
            foreach (long lk in lockCards)
            {
                DebugUtils.Assert(lk != 0, "無効なCardIndexが指定されました:" + lk);
                if (lk != -1)
                {
                    changes.AddField("lk", lk.ToString());
                }
            }
        }

        if (unlockCards != null)
        {
            foreach (long ul in unlockCards)
            {
                DebugUtils.Assert(ul != 0, "無効なCardIndexが指定されました:" + ul);
                if (ul != -1)
                {
                    changes.AddField("ul", ul.ToString());
                }
            }
        }

        if (changeWeaponInfo != null && changeWeaponInfo.Length > 0)
        {
            changes.AddField("cw", changeWeaponInfo);
        }

        // The form goes with the request, so party changes reach the server in the body rather
        // than in the query.
        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);

        }, changes, ErrorRetry.Infinite));
    }


    public void sellCard(Action<DP_RESULT> resultCallBack, long[] cardList)
    {
        CheckInstance();
        bool first = true;
        string api = "/card/sell";
        // Each card becomes a "c" parameter, "?" for the first and "&" after it: [3,8] gives
        // "/card/sell?c=3&c=8". An empty array calls the bare path.
        foreach (long item in cardList)
        {
            DebugUtils.Assert(item != 0, "無効なCardIndexが指定されました:" + item);
            api = api + ( first ? "?" : "&") + "c=" + item;
            first = false;
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void extendCardBox(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        string api = "/card/extend";

        // The reply is dispatched only on OK; card box changes come from the server's data.
        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    public void useItem(Action<DP_RESULT> resultCallBack, int itemID, int param)
    {
        CheckInstance();

        // Example: item 5 with param 0 gives "/item/use?item=5&prm=0".
        string api = "/item/use?item=" + itemID + "&prm=" + param;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }



    public void checkStoneItem(Action<DP_RESULT, StoneShopInfo[]> resultCallBack)
    {
        CheckInstance();
        // The whole reply is mapped onto a daStoneShopItem when it has "itemlist"; otherwise the
        // callback gets the itemlist of an empty object.
        StartCoroutine(_provider.checkStoneItem(data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            daStoneShopItem shopItem = new daStoneShopItem();
            if (result.ContainsKey("itemlist"))
            {
                Json.ToObject(shopItem, result);
            }
            resultCallBack(ret, shopItem.itemlist);
        }));
    }

    public void checkStoneList(Action<DP_RESULT> resultCallBack)
    {
        // Requests the purchase list; the whole reply is mapped into DataManager.shop only on OK
        // with a "purchase" key.
        string api = "/shop/purchase?os=android";
        CheckInstance();
        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
                if (result.ContainsKey("purchase"))
                {
                    Json.ToObject(DataManager.shop, result);
                }
            }

            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void checkShopItem(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();
        // While the shop's validtime is later than the server time, nothing is requested and
        // NOT_MODIFIED is returned.
        if (DataManager.shop.validtime > DataManager.getServerTime())
        {
            resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
            return;
        }
        string api = "/shop/list?os=android";
        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);
            if (result.ContainsKey("list"))
            {
                Json.ToObject(DataManager.shop, result);
            }
            // A reply without "validtime" resets it to 0, which fails the cache check above for
            // any positive server time, so the next call fetches again.
            if (result.ContainsKey("validtime") == false)
                DataManager.shop.validtime = 0;

            resultCallBack(ret);
        }, null, ErrorRetry.Normal));
    }

    public void purchaseShopItem(Action<DP_RESULT> resultCallBack, int item, int num)
    {
        CheckInstance();
        // Example: item 6 and num 2 give "/shop/buy?g=6&c=2"; the reply is dispatched whatever its
        // result.
        string api = "/shop/buy?g=" + item + "&c=" + num;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);

            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    /// <summary>
    /// フレンドを管理するコマンド
    /// </summary>
    /// <param name="resultCallBack">コールバック</param>
    /// <param name="ope">フレンドの管理</param>
    /// <param name="FriendID">操作対象のID</param>
    public void friendCommand(Action<DP_RESULT> resultCallBack, FRIEND_OPERATION ope, int FriendID)
    {
        // The operation's integer value indexes the ops array, so this relies on FRIEND_OPERATION
        // values 0 to 2 lining up with accept, release and offer. Any other value throws
        // IndexOutOfRangeException before a request is made.
        CheckInstance();

        string[] ops = new string[]
        {
            "accept",  // 申請を承認する    FRIEND_OPERATION.ACCEPT
            "release", // フレンドを解除する FRIEND_OPERATION.RELEASE
            "offer",   // フレンド申請する   FRIEND_OPERATION.OFFER
        };

        string api = "/friend/" + ops[(int)ope] + "?fid=" + FriendID;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void friendRemoveOffer(Action<DP_RESULT> resultCallBack, int[] fidArray)
    {
        CheckInstance();

        string api = "/friend/remove_offer";
        // Example: [4,9] gives "/friend/remove_offer?fid=4&fid=9"; an empty array calls the bare
        // path.
        for (int i = 0; i < fidArray.Length; i++)
        {
            string empty = i == 0 ? "?" : "&";
            api = api + empty + "fid=" + fidArray[i];
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    /// <summary>
    /// フレンド一覧を取得する
    /// </summary>
    /// <param name="resultCallBack">終了時のコールバック</param>
    public void getFriendList(Action<DP_RESULT> resultCallBack)
    {
        // The request is skipped only when the list exists, its length equals friendCnt and
        // FriendListExpire has not passed. For example friendCnt 10, a list of 10 and a future
        // expiry return NOT_MODIFIED.
        CheckInstance();

        //フレンド申請中のリストが存在し、
        // 「フレンド申請中のフレンド数」と「リストの長さ」が一致する場合は更新を行わない
        bool flist = (DataManager.user.friendList == null
                      || DataManager.user.friendList.Length != DataManager.user.player.friendCnt
                      || DataManager.getServerTime() > DataManager.user.FriendListExpire);
        if (flist == false)
        {
            resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
            return;
        }

        StartCoroutine(_provider.callAPI("/friend/list", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            List<RES_TYPE> processTypeList = dispatchServerData(result);
            // Without a FRIEND_LIST node the result becomes ERR_NOT_FOUND, which replaces any code
            // the server sent, errors included.
            if (processTypeList != null && processTypeList.Contains(RES_TYPE.FRIEND_LIST))
            {
            }
            else
            {
                ret = DP_RESULT.ERR_NOT_FOUND;
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Normal));
    }

    public void friendOfferAfterBattle(Action<DP_RESULT> resultCallBack, int FriendID)
    {
        CheckInstance();
        string api = "/friend/offer?fid=" + FriendID;

        // Uses the error-ignoring call, unlike friendCommand's offer, which retries indefinitely.
        StartCoroutine(_provider.callAPIErrorIgnore(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);
            resultCallBack(ret);
        }));

    }

    /// <summary>
    /// お気に入りに入れている人数を取得する
    /// </summary>
    /// <param name="resultCallBack">終了時のコールバック</param>
    public void friendOfferedCount(Action<DP_RESULT> resultCallBack)
    {
        // Refreshes the offered count, applied through dispatch (USER_PARAM carries
        // friend_offered).
        CheckInstance();
        StartCoroutine(_provider.callAPI("/friend/offered_cnt", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Normal));
    }

    /// <summary>
    /// お気に入り一覧を取得する
    /// </summary>
    /// <param name="resultCallBack">終了時のコールバック</param>
    public void getFriendOfferedList(Action<DP_RESULT> resultCallBack)
    {
        // With no offered list the request is always made; the expiry and count checks follow in
        // the else branch.
        CheckInstance();

        bool needUpdate = false;
        if (DataManager.user.offeredList == null)
        {
            needUpdate = true;
        }
        else
        {
            int now = DataManager.getServerTime();
            // The offered list is fetched again when the list or the count has expired, or when
            // the count differs from the list length. Without a count only the list's expiry counts
            // (the count was read before its null check).
            needUpdate = (now > DataManager.user.OfferedListExpire
                         || (DataManager.user.offeredCount != null && now > DataManager.user.offeredCount.validtime)
                         || (DataManager.user.offeredCount != null
                             && DataManager.user.offeredCount.cnt != DataManager.user.offeredList.Length));
        }

        if (needUpdate == false)
        {
            resultCallBack(DP_RESULT.ERR_API_NOT_MODIFIED);
            return;
        }

        StartCoroutine(_provider.callAPI("/friend/offered", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            List<RES_TYPE> processTypeList = dispatchServerData(result);
            // As in getFriendList, a reply without a FRIEND_OFFERED_LIST node is reported as
            // ERR_NOT_FOUND.
            if (processTypeList != null && processTypeList.Contains(RES_TYPE.FRIEND_OFFERED_LIST))
            {
            }
            else
            {
                ret = DP_RESULT.ERR_NOT_FOUND;
            }
            resultCallBack(ret);
        }, null, ErrorRetry.Normal));
    }


    public void searchFriend(Action<DP_RESULT, FriendInfo> resultCallBack, string FriendID)
    {
        CheckInstance();
        // FriendID is appended as given, for example "/friend/search?oid=123".
        string api = "/friend/search?oid=" + FriendID;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            FriendInfo info = null;
            if (result.ContainsKey("friend"))
            {
                info = new FriendInfo();
                Json.ToObject(info, result["friend"]);
                info.card.update();
            }
            else if (ret == DP_RESULT.OK)
            {
                // An OK response without "friend" is reported as a missing uid; other results
                // (a network error) pass through instead of showing as a missing uid.
                ret = DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID;
            }
            resultCallBack(ret, info);
        }, null, ErrorRetry.Normal));
    }

    public void getPresentList(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        // The present list and count come back through PRESENT_LIST dispatch.
        StartCoroutine(_provider.callAPI("/present/list", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Normal));
    }

    public void receivePresent(Action<DP_RESULT> resultCallBack, long[] getList)
    {
        CheckInstance();
        bool first = true;
        string api = "/present/recv";
        // Each present idx becomes a "p" parameter; [7,8] gives "/present/recv?p=7&p=8".
        foreach (long info in getList)
        {
            api = api + (first ? "?" : "&") + "p=" + info;
            first = false;
        }

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                // For several presents, merge mode lets every CARD_LIST APPEND node add to the one
                // list created here. If afterwards _addCardArray is null or empty, meaning the
                // last CARD_LIST node added nothing, that list is cleared. A single present
                // dispatches normally and any APPEND opens its own list.
                if (getList.Length > 1)
                {
                    // 複数受信の場合はカードリストを一時的に保持する
                    _presentCardMergeMode = true;
                    SeqReward.CreateNewCardList();
                    var typeList = dispatchServerData(result);
                    if (_addCardArray == null || _addCardArray.Length == 0)
                    {
                        // typeList is null for a reply without "body" (was read without a check).
                        DebugUtils.Assert(typeList == null || !typeList.Contains(RES_TYPE.CARD_LIST), "カードリストを取得したのにカードが積まれてません。");
                        SeqReward.ClearNewCardList();
                    }
                }
                else
                {
                   dispatchServerData(result);
                }
                // Cleared after both branches, but only on OK; non-OK replies never enter merge
                // mode.
                _presentCardMergeMode = false;
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }


    public void refreshTmpData(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        // Temporary counters such as presents and raids arrive as a TMP_DATA node.
        StartCoroutine(_provider.callAPIErrorIgnore("/tmp", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }));
    }



    public void updateCoverData(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        // Event user data is applied through EVENT_USER_DATA dispatch.
        StartCoroutine(_provider.callAPI("/event/data", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void getCoverOpeninng(Action<DP_RESULT, daDrama> resultCallBack)
    {
        CheckInstance();
        StartCoroutine(_provider.callAPI("/event/opening", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            daDrama cover = null;
            dispatchServerData(result);
            // The drama is built only on OK with a "drama" key; otherwise the callback gets null.
            if (ret == DP_RESULT.OK && result.ContainsKey("drama"))
            {
                cover = new daDrama();
                Json.ToObject(cover, result["drama"]);
            }
            resultCallBack(ret, cover);
        }, null, ErrorRetry.Infinite));
    }

    public void getCoverDrama(Action<DP_RESULT, daDrama> resultCallBack, int eventid, int mode)
    {
        // Mode 0 selects "opening" and any other value "ending": eventid 7 with mode 1 gives
        // "/event/ending_drama?id=7".
        string path = mode == 0 ? "opening" : "ending";
        CheckInstance();
        string api = "/event/" + path + "_drama?id=" + eventid;
    
        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            daDrama cover = null;
            dispatchServerData(result);
            if (ret == DP_RESULT.OK && result.ContainsKey("drama"))
            {
                cover = new daDrama();
                Json.ToObject(cover, result["drama"]);
            }
            resultCallBack(ret, cover);
        }, null, ErrorRetry.Infinite));
    }
    public void reportScenarioPlay(int qid, string dramaName, int skipped) {
        CheckInstance();
        // Example: qid 12, dramaName "ep1" and skipped 1 give
        // "/quest/skip?type=N&qid=12&c=ep1&b=1". The callback is empty, so the reply changes
        // nothing.
        string api = "/quest/skip?" +
                     "type=" + (int)DataManager.quest.getType(qid) +
                     "&qid=" + qid +
                     "&c=" + dramaName +
                     "&b=" + skipped;

        StartCoroutine(_provider.callAPIErrorIgnore(api, data => {
        }));
    }

    public void getDramaData(Action<DP_RESULT, List<daDrama>> resultCallBack, int qid)
    {
        CheckInstance();
        string api = "/quest/drama?" + "type=" + (int)DataManager.quest.getType(qid) + "&qid=" + qid;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            List<daDrama> dramaList = new List<daDrama>();
            if ((ret == DP_RESULT.OK) && result.ContainsKey("drama_list"))
            {
                List<object> resultData = result["drama_list"] as List<object>;

                // Chapters arrive 1-based and are stored 0-based: chapter 3 becomes 2. Entries
                // lacking "chapter" or "drama" are skipped, and every kept drama gets dramaID set
                // to qid.
                foreach (object element in resultData)
                {
                    daDrama drama = new daDrama();
                    Dictionary<string, object> dramaNode = element as Dictionary<string, object>;
                    int chapter = -1;
                    if (dramaNode.ContainsKey("chapter")
                        && dramaNode.ContainsKey("drama"))
                    {
                        chapter = int.Parse(dramaNode["chapter"].ToString()) - 1;
                        Json.ToObject(drama, dramaNode["drama"]);
                        if (drama != null)
                        {
                            drama.chapter = chapter;
                            drama.dramaID = qid;
                            dramaList.Add(drama);
                        }
                    }
                }
            }
            resultCallBack(ret, dramaList);
        }, null, ErrorRetry.Normal));
    }



    public void getUserPlayedProgress(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.callAPI("/user/book", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                // On OK the reply is dispatched first, then each optional section is handed to its
                // manager: finished quests, cover list and card progress.
                dispatchServerData(result);
                if (result.ContainsKey("finished_quest"))
                {
                    DataManager.quest.CheckQuestFinished(result["finished_quest"]);
                }
                if (result.ContainsKey("cover_list"))
                {
                    DataManager.cover.GetResult(result["cover_list"]);
                }
                if (result.ContainsKey("card_list"))
                {
                    DataManager.user.player.CheckCardProgress(result["card_list"]);
                }
            }
            resultCallBack(ret);

        }, null, ErrorRetry.Normal));
    }

    /// <summary>
    /// ストーンの購入
    /// </summary>
    /// <param name="resultCallBack">終了時のコールバック</param>
    public void stonePurchase(Action<DP_RESULT> resultCallBack, bool isAndroid, string transactionID, string receipt, string signature)
    {
        // The provider sends the purchase data itself; the reply is dispatched whatever its
        // result.
        CheckInstance();
        StartCoroutine(_provider.stonePurchase(data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }, isAndroid, transactionID, receipt, signature));
    }


    //決済中に再度決済が行われるとサーバで二重決済エラーとしてハングする状態を避ける対応。
    private string _nowTransactionID = string.Empty;    //決済中のTransactionID

    //購入したストーンを与え、Finisheすら呼び出す。
    private void FinishPurchase(string transactionId)
    {

        // An id equal to the one being processed is ignored. The stored id stays until the
        // stonePurchase callback clears it, so only a repeat of the same id is blocked while the
        // request runs; a different id replaces it.
        if (_nowTransactionID == transactionId)
        {
            DebugUtils.LogError("同じトランザクションIDのレシートを処理しようとしたので無視します！"+transactionId);
            return;
        }

        _nowTransactionID = transactionId;

        // OK and ERR_PURCHASE_ALREADY_INSERTED both finish the platform transaction and report
        // FINISH. Any other result leaves the transaction unfinished and reports FAILED.
        DataManager.accessor.stonePurchase((DP_RESULT res) =>
        {
            if (res == DP_RESULT.OK)
            {
                PurchasePlugin.FinishTransaction(transactionId);
                PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.FINISH);
            }
            else if (res == DP_RESULT.ERR_PURCHASE_ALREADY_INSERTED)
            {
                // 既に反映済みのレシートなので、トランザクションはfinishする。
                PurchasePlugin.FinishTransaction(transactionId);
                PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.FINISH);
            }
            else
            {
                PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.FAILED);
            }
            // Cleared after every result so the same transaction can be tried again after a
            // failure.
            _nowTransactionID = string.Empty;
        }, true, transactionId, PurchasePlugin.GetReceipt(transactionId), PurchasePlugin.GetSignature(transactionId));
    }


    public void changeWeapon(Action<DP_RESULT> resultCallBack, long cardIdx, int changeCurWeaponIdx)
    {
        CheckInstance();
        // Example: cardIdx 15 and index 1 give "/user/weapons?i=15&n=1"; the reply is dispatched
        // only on OK.
        var api = "/user/weapons?i=" + cardIdx + "&n=" + changeCurWeaponIdx;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if(ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
            }

            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    /// <summary>
    /// 誕生日設定
    /// </summary>
    public void setBirthday(Action<DP_RESULT> resultCallBack, string birth_year, string birth_month)
    {
        // Year and month strings are appended as given, for example
        // "birth_year=2000&birth_month=4".
        CheckInstance();
        string api = "/user/verify_age?birth_year=" + birth_year + "&birth_month=" + birth_month;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
            }

            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void getEventBanner(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.callAPIErrorIgnore("/data/banner", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            dispatchServerData(result);
            // The banner array is replaced only when the reply has "result"; otherwise the
            // previous banners stay.
            if (result.ContainsKey("result"))
            {
                DataManager.gameinfo.banner = Json.ToObjectArray<BannerInfo[]>(result["result"]);
            }

            resultCallBack(ret);

        }));
    }


    public void getTransAccount(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.callAPI("/user/get_account", data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                dispatchServerData(result);
                // A fresh UserAccount is filled from the whole reply, not only from the "account"
                // value, whenever that key is present.
                if (result.ContainsKey("account"))
                {
                    DataManager.user.account = new UserAccount();
                    Json.ToObject(DataManager.user.account, result);
                }
            }

            resultCallBack(ret);

        }, null, ErrorRetry.Normal));
    }


    public void setTransPassword(Action<DP_RESULT> resultCallBack, string passwd) {
        CheckInstance();

        StartCoroutine(_provider.transPassword(data => {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            // Writes into the existing DataManager.user.account object rather than creating one,
            // as getTransAccount does.
            if (ret == DP_RESULT.OK && result.ContainsKey("pass_validtime")) {
                DataManager.user.account.pass_validtime = int.Parse(result["pass_validtime"].ToString());
            }

            resultCallBack(ret);

        },passwd));
    }

    public void transAccount(Action<DP_RESULT> resultCallBack, string transferID, string passwd) {
        CheckInstance();

        // Only the result code is returned; the reply is not dispatched.
        StartCoroutine(_provider.transAccount(data => {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            resultCallBack(ret);
        }, transferID, passwd));
    }

    public void getIncentive(Action<DP_RESULT> resultCallBack,string title) {
        CheckInstance();

        // title is appended as the type value; the reply is not dispatched.
        StartCoroutine(_provider.callAPI("/user/incentive?type="+title, data => {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            resultCallBack(ret);

        }, null, ErrorRetry.Infinite));
    }

    /// <summary>
    /// Unlike most loaders, no CheckInstance is done. On OK the reply is dispatched, then the whole
    /// result is mapped into DataManager.config on a new thread. The caller must Join that thread
    /// before reading the config; on failure it receives null.
    /// </summary>
    public void getConstConfig(Action<DP_RESULT, Thread> resultCallBack) {

        Action<object> cb = (object data) => {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            Thread thd = null;
            if(ret == DP_RESULT.OK) {

                dispatchServerData(result);
                thd = new Thread(() => {
                    Json.ToObject(DataManager.config, result);
                });
                thd.Start();
                // Sleep(0) gives up the rest of the current thread's time slice right after the
                // parse thread starts.
                Thread.Sleep(0);
            }
            resultCallBack(ret, thd);
        };
        StartCoroutine(_provider.masterDataGet(cb, "const", 0));
    }
    
    public void getMasterFileList(Action<DP_RESULT> resultCallBack, ErrorRetry retryMode)
    {
        CheckInstance();

        StartCoroutine(_provider.getDeliverList(delegate(object data, string hash)
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                // The bundle info stamp is set to server time on every OK reply, even when "files"
                // turns out to be missing.
                DataManager.gameinfo.version.bundleinfo = DataManager.getServerTime();

                if (result.ContainsKey("files") == false)
                {
                    DebugUtils.LogError("ファイルリストの構造が異常です。");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
                else
                {
                    // updateDataFilePath runs before the list is processed, and the provider's
                    // hash is passed along with the list.
                    DataManager.file.updateDataFilePath();
                    DataManager.file.processServerBundleFileList(result, hash);
                }
            }

            resultCallBack(ret);

        }, retryMode));
    }

    public void getMasterFileList2(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        // Same checks as getMasterFileList, but the list is processed on a new thread that the
        // caller must wait for, with the retry mode fixed to Infinite.
        StartCoroutine(_provider.getDeliverList(delegate(object data, string hash)
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            Thread thd = null;
            if (ret == DP_RESULT.OK)
            {
                DataManager.gameinfo.version.bundleinfo = DataManager.getServerTime();

                if (result.ContainsKey("files") == false)
                {
                    DebugUtils.LogError("ファイルリストの構造が異常です。");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
                else
                {
                    DataManager.file.updateDataFilePath();
                    thd = new Thread(() => {
                        DataManager.file.processServerBundleFileList(result, hash);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
            }
            resultCallBack(ret, thd);

        }, ErrorRetry.Infinite));
    }

    public void getTutorialBundleFiles(Action<DP_RESULT, List<string>> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.getTutorialFiles(delegate(object data)
                {
                    Dictionary<string, object> result = data as Dictionary<string, object>;
                    DP_RESULT ret = getAPIResult(result);
                    List<string> filelist = new List<string>();
                    if (ret == DP_RESULT.OK)
                    {
                        if (result.ContainsKey("files") == false)
                        {
                            DebugUtils.LogError("ファイルリストの構造が異常です。");
                            ret = DP_RESULT.ERR_DATA_MISMATCH;
                        }
                        else
                        {
                            // "files" maps folder names to file lists and is flattened into paths:
                            // {"a":["x","y"]} gives "a/x" and "a/y". A non-OK reply returns an
                            // empty list.
                            Dictionary<string, object> dres = result["files"] as Dictionary<string, object>;
                            foreach (KeyValuePair<string, object> kvp in dres)
                            {
                                List<object> flist = kvp.Value as List<object>;
                                foreach (object file in flist)
                                {
                                    string filename = kvp.Key + "/" + file.ToString();
                                    filelist.Add(filename);
                                }
                            }
                        }
                    }

                    resultCallBack(ret, filelist);

                }));
    }

    /// <summary>
    /// Same shape as the other master loaders. It asks for "charainfo" with the cached version
    /// number, clears the table on the calling thread, and parses on a new thread through the
    /// intermediate daCharacter_ before sorting. The caller gets that thread, or null when the
    /// result is not OK or the key is missing; a missing key gives ERR_DATA_MISMATCH.
    /// </summary>
    public void getMasterCharaInfo(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("charainfo"))
                {
                    // The clear runs before the thread starts, so readers see an empty table until
                    // the thread has finished.
                    DataManager.chara.clear();
                    thd = new Thread(() => {
                        daCharacter_ res = new daCharacter_();
                        Json.ToObject(res, result);
                        res.ToObject(DataManager.chara);
                        DataManager.chara.SortList();
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("キャラ情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "charainfo", (uint)DataManager.gameinfo.version.charainfo));
    }
    /// <summary>
    /// The motion list is not cleared first; the thread maps result["motionlist"] straight into
    /// DataManager.motionlist.
    /// </summary>
    public void getMasterMotionList(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("motionlist"))
                {
                    thd = new Thread(() => {
                        DataManager.motionlist.ToObject(result["motionlist"]);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("キャラ情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "motionlist", (uint)DataManager.gameinfo.version.motionlist));
    }

    /// <summary>
    /// The weapon table is cleared, then the whole result is mapped into it and sorted on the new
    /// thread.
    /// </summary>
    public void getMasterWeaponList(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("weaponlist"))
                {
                    DataManager.weapon.clear();
                    thd = new Thread(() => {
                        Json.ToObject(DataManager.weapon, result);
                        DataManager.weapon.SortList();
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("武器情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "weaponlist", (uint)DataManager.gameinfo.version.weaponlist));
    }

    /// <summary>
    /// Skills are parsed through the intermediate daSkill_ and converted into DataManager.skill
    /// before sorting, all on the new thread.
    /// </summary>
    public void getMasterSkillList(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("skilllist"))
                {
                    DataManager.skill.clear();
                    thd = new Thread(() => {
                        daSkill_ res = new daSkill_();
                        Json.ToObject(res, result);
                        res.ToObject(DataManager.skill);
                        DataManager.skill.SortList();
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("スキル情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "skilllist", (uint)DataManager.gameinfo.version.skilllist));
    }

    /// <summary>
    /// The episode table is cleared on the calling thread and rebuilt from the whole result on the
    /// new thread.
    /// </summary>
    public void getMasterEpisodeData(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("episodeinfo"))
                {
                    DataManager.episode.clear();
                    thd = new Thread(() => {
                        DataManager.episode.createEpisodeList(result);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("エピソード情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "episodeinfo", (uint)DataManager.gameinfo.version.episodeinfo));
    }

    /// <summary>
    /// The quest table is cleared before the thread starts. The thread first merges the quest
    /// digests into DataManager.episode and then builds the quest digest, so its result depends on
    /// what the episode table holds when it runs.
    /// </summary>
    public void getMasterQuestData(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("questdigest"))
                {
                    DataManager.quest.clear();
                    thd = new Thread(() => {
                        var res = result["questdigest"] as List<object>;
                        // エピソード情報よりクエストへの情報を作る
                        DataManager.episode.mergeQuestInfo(res);
                        // digestには情報しか入っていない。
                        DataManager.quest.createQuestDigest(res);
                    });
					thd.Start();
					Thread.Sleep(0);
				}
				else
				{
					DebugUtils.LogError("クエスト情報が異常です");
					ret = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack(ret, thd);
			
		}, "questdigest", (uint)DataManager.gameinfo.version.questdigest));
	}

    /// <summary>
    /// Both "area" and "place" must be present; the request uses the "worldinfo" name and version.
    /// </summary>
    public void getMasterPlaceInfo(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("area") && result.ContainsKey("place"))
                {
                    DataManager.map.clear();
                    thd = new Thread(() => {
                        DataManager.map.createAreaInfo(result);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("worldinfo情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "worldinfo", (uint)DataManager.gameinfo.version.worldinfo));
    }
    /// <summary>
    /// The item table is cleared, then the whole result is mapped into it on the new thread.
    /// </summary>
    public void getMasterItemList(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("itemlist"))
                {
                    DataManager.item.clear();
                    thd = new Thread(() => {
                        Json.ToObject(DataManager.item, result);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("アイテム情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "itemlist", (uint)DataManager.gameinfo.version.itemlist));
    }
    /// <summary>
    /// The book table is cleared, then filled from the whole result on the new thread.
    /// </summary>
    public void getMasterBookData(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("booklist"))
                {
                    DataManager.booklist.clear();
                    thd = new Thread(() => {
                        Json.ToObject(DataManager.booklist, result);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("図鑑情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "booklist", (uint)DataManager.gameinfo.version.booklist));
    }

    /// <summary>
    /// The mission table is cleared, and the thread builds it from result["missionlist"].
    /// </summary>
    public void getMasterMissionData(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("missionlist"))
                {
                    DataManager.missionlist.clear();
                    thd = new Thread(() => {
                        DataManager.missionlist.CreateMissionList(result["missionlist"]);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("ミッション情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "missionlist", (uint)DataManager.gameinfo.version.missionlist));
    }

	/// <summary>
	/// Only repeat missions are cleared here; normal missions are left to getMasterMissionData.
	/// </summary>
	public void getMasterRepeatMissionData(Action<DP_RESULT, Thread> resultCallBack)
	{
		CheckInstance();
		
		StartCoroutine(_provider.masterDataGet(delegate(object data)
		                                       {
			Thread thd = null;
			Dictionary<string, object> result = data as Dictionary<string, object>;
			DP_RESULT ret = getAPIResult(result);
			
			if (ret == DP_RESULT.OK)
			{
				if (result.ContainsKey("repeatmissionlist"))
				{
					DataManager.missionlist.clearRepeatMission();
					thd = new Thread(() => {
						DataManager.missionlist.CreateRepeatMissionList(result["repeatmissionlist"]);
					});
					thd.Start();
					Thread.Sleep(0);
				}
				else
				{
					DebugUtils.LogError("リピートミッション情報が異常です");
					ret = DP_RESULT.ERR_DATA_MISMATCH;
				}
			}
			resultCallBack(ret, thd);
			
		}, "repeatmissionlist", (uint)DataManager.gameinfo.version.repeatmissionlist));
    }

    /// <summary>
    /// Requests "battleinfo" but expects the key "battle_bg"; the table is not cleared before the
    /// thread maps it.
    /// </summary>
    public void getMasterBattleInfo(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("battle_bg"))
                {
                    thd = new Thread(() => {
                        DataManager.battleinfo.ToObject(result["battle_bg"]);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("バトルインフォ情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "battleinfo", (uint)DataManager.gameinfo.version.battleinfo));
    }

    /// <summary>
    /// Unlike the other intermediate parses, only result["bossinfo"] is mapped into
    /// daBattleBossParameter_, then converted and sorted on the new thread.
    /// </summary>
    public void getMasterBossInfo(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("bossinfo"))
                {
                    thd = new Thread(() => {
                        daBattleBossParameter_ res = new daBattleBossParameter_();
                        Json.ToObject(res, result["bossinfo"]);
                        res.ToObject(DataManager.bossparameter);
                        DataManager.bossparameter.SortList();
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("ボスインフォ情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "bossinfo", (uint)DataManager.gameinfo.version.bossinfo));
    }

    /// <summary>
    /// The supporter table is cleared, then filled through daSupporterAbility_ and sorted on the
    /// new thread.
    /// </summary>
    public void getMasterSupporterAbility(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("supporterskill"))
                {
                    DataManager.superterAbility.clear();
                    thd = new Thread(() => {
                        daSupporterAbility_ targetData = new daSupporterAbility_();
                        Json.ToObject(targetData, result);
                        targetData.ToObject(DataManager.superterAbility);
                        DataManager.superterAbility.SortList();
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("サポータースキル情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "supporterskill", (uint)DataManager.gameinfo.version.supporterskill));
    }

    /// <summary>
    /// The home table is cleared, then the whole result is mapped into it on the new thread.
    /// </summary>
    public void getMasterHomeList(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("homelist"))
                {
                    DataManager.home.clear();
                    thd = new Thread(() => {
                        Json.ToObject(DataManager.home, result);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("所属地名情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "homelist", (uint)DataManager.gameinfo.version.homelist));
    }

    /// <summary>
    /// Requests "various" but reads the key "quest_event"; the table is not cleared before the
    /// thread maps it.
    /// </summary>
    public void getMasterVarious(Action<DP_RESULT, Thread> resultCallBack)
    {
        CheckInstance();

        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Thread thd = null;
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);

            if (ret == DP_RESULT.OK)
            {
                if (result.ContainsKey("quest_event"))
                {
                    thd = new Thread(() => {
                        DataManager.various.ToObject(result["quest_event"]);
                    });
                    thd.Start();
                    Thread.Sleep(0);
                }
                else
                {
                    DebugUtils.LogError("クエストイベント情報が異常です");
                    ret = DP_RESULT.ERR_DATA_MISMATCH;
                }
            }
            resultCallBack(ret, thd);

        }, "various", (uint)DataManager.gameinfo.version.various));
    }

    public void debugPurchase(Action<DP_RESULT> resultCallBack, int stoneNum) {
        CheckInstance();
        // Example: stoneNum 100 gives "/dev/debug_user/add_stone?add_cnt=100"; the reply is
        // dispatched whatever its result.
        string api = "/dev/debug_user/add_stone?add_cnt=" + stoneNum;

        StartCoroutine(_provider.callAPI(api, data => {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void debugTutorialSkip(Action<DP_RESULT> resultCallBack, int step) {
        CheckInstance();
        // Sends the target step, for example "step=5"; dispatch then applies the server's player
        // state.
        string api = "/dev/debug_user/skip_tutorial?step=" + step;

        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            dispatchServerData(result);
            resultCallBack(ret);
        }, null, ErrorRetry.Infinite));
    }

    public void getDebugQuestMaster(Action<DP_RESULT, QuestMaster[]> resultCallBack)
    {
        // No CheckInstance, version 0, and "res" is never read, so the result is OK whenever
        // "questinfo" exists.
        StartCoroutine(_provider.masterDataGet(delegate(object data)
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;

            DP_RESULT ret = DP_RESULT.OK;
            QuestMaster[] questScriptinfos = null;

            if (result.ContainsKey("questinfo"))
            {
                List<object> nodequestinfo = result["questinfo"] as List<object>;
                questScriptinfos = new QuestMaster[nodequestinfo.Count];
                for (int i = 0; i < nodequestinfo.Count; i++)
                {
                    Dictionary<string, object> questnode = nodequestinfo[i] as Dictionary<string, object>;
                    questScriptinfos[i] = new QuestMaster();
                    Json.ToObject(questScriptinfos[i], questnode);
                    if (questScriptinfos[i].drama != null)
                    {
                        int chapterNum = questScriptinfos[i].drama.chapter_list.Length;
                        questScriptinfos[i].drama.dramadata = new string[chapterNum][];
                        int cnt = 0;
                        // Drama lines are filled per chapter name in chapter_list order from
                        // chapter_data_list. A chapter with no entry keeps a null row:
                        // chapter_list ["c1","c2"] with only c1 holding 3 lines gives a 3-line row
                        // 0 and a null row 1.
                        foreach (string element in questScriptinfos[i].drama.chapter_list)
                        {
                            if (questnode.ContainsKey("drama"))
                            {
                                Dictionary<string, object> node = questnode["drama"] as Dictionary<string, object>;
                                if (node.ContainsKey("chapter_data_list"))
                                {
                                    Dictionary<string, object> dramalist = node["chapter_data_list"] as Dictionary<string, object>;
                                    if (dramalist.ContainsKey(element))
                                    {
                                        List<object> dramaline = dramalist[element] as List<object>;
                                        questScriptinfos[i].drama.dramadata[cnt] = new string[dramaline.Count];
                                        for (int j = 0; j < dramaline.Count; j++)
                                        {
                                            questScriptinfos[i].drama.dramadata[cnt][j] = dramaline[j] as string;
                                        }
                                    }
                                }

                            }
                            cnt++;
                        }
                    }
                }
            }
            else
            {
                DebugUtils.LogError("クエスト情報が異常です");
                ret = DP_RESULT.ERR_DATA_MISMATCH;
            }

            resultCallBack(ret, questScriptinfos);

        }, "questinfo", (uint)0));

    }

    public void getWorldList(Action<DP_RESULT> resultCB)
    {
        CheckInstance();
        StartCoroutine(_provider.worldAreaInfo(json => {
            DP_RESULT ret = DP_RESULT.ERR_UNKNOWN;

            Dictionary<string, object> root = json as Dictionary<string, object>;
            // This reply reports its code under "return_code" instead of "res"; without the key
            // the result stays ERR_UNKNOWN.
            if (root.ContainsKey("return_code"))
            {
                ret = (DP_RESULT)int.Parse(root["return_code"].ToString());
            }
            List<worldInfo> areaList = null;
            switch (ret)
            {
                case DP_RESULT.OK:
                    {
                        // 成功時の処理

                        // 無条件で必須データがある想定で
                        // ここから下の処理には実行に失敗がない前提
                        var result = root["data"] as Dictionary<string, object>;

                        // 情報を作成
                        areaList = new List<worldInfo>();
                        // 情報をパース
                        foreach (worldInfo info in Json.ToObjectArray<worldInfo[]>(result["areaInfo"]))
                        {
                            // リストに追加
                            areaList.Add(info);
                        }
                        // 昇順になるようにソートする
                        areaList.Sort((worldInfo x, worldInfo y) => { return int.Parse(x.server_order) - int.Parse(y.server_order); });

                        DataManager.worldArea._worldInfo = areaList.ToArray();
                    }
                    break;
            }

            resultCB(ret);
        }));
    }

    /// <summary>
    /// 広告の表示ステータスを取得する
    /// </summary>
    /// <param name="resultCB"></param>
    public void CheckADStatus(Action<int> resultCB)
    {
        CheckInstance();
        StartCoroutine(_provider.CheckADStatus(json => {

            int result = 0;
            Dictionary<string, object> root = json as Dictionary<string, object>;
            // Only the presence of "code" is checked, not its value; then data.result is parsed.
            // Without "code" the callback gets 0.
            if (root.ContainsKey("code"))
            {
                var data = root["data"] as Dictionary<string, object>;
                result = int.Parse(data["result"].ToString());
            }
            resultCB(result);
        }));
    }

    /// <summary>
    /// ソウルストーン数を取得
    /// </summary>
    public void GetSoulStone(Action<DP_RESULT> resultCallBack)
    {
        CheckInstance();
        string api = "/user/stone";

        // Uses ErrorRetry.Never, and dispatch on OK applies the stone count.
        StartCoroutine(_provider.callAPI(api, data =>
        {
            Dictionary<string, object> result = data as Dictionary<string, object>;
            DP_RESULT ret = getAPIResult(result);
            if (ret == DP_RESULT.OK)
            {
               dispatchServerData(result);
            }

            resultCallBack(ret);

        }, null, ErrorRetry.Never));
    }


    public void debugAddItem(Action<DP_RESULT> resultCallBack, string apiStr)
    {
        CheckInstance();

		// apiStr is used as the complete path, and the reply is dispatched whatever its result.
		StartCoroutine(_provider.callAPI(apiStr, data =>{
			Dictionary<string, object> result = data as Dictionary<string, object>;

			DP_RESULT ret = getAPIResult(result);
			dispatchServerData(result);
			resultCallBack(ret);
		},null,ErrorRetry.Infinite));
	}

    public void debugAddItemToPresent(Action<DP_RESULT> resultCallBack, string apiStr)
    {
        CheckInstance();
		
		// Same as debugAddItem: the caller's path is sent as is and the reply is dispatched.
		StartCoroutine(_provider.callAPI(apiStr, data =>{
			Dictionary<string, object> result = data as Dictionary<string, object>;
			
			DP_RESULT ret = getAPIResult(result);
			dispatchServerData(result);
			resultCallBack(ret);
		},null,ErrorRetry.Infinite));
	}
}
