/*
 * Shows a one-time help dialog for a game feature and records on the server that the player has
 * seen it. `ShowFirstDesc` looks up a title, message and user flag in the static `_itemList` table
 * by the `eFirstDescID` value. It then does three things: it creates a common dialog panel under
 * the given parent, sends the flag update while a progress icon is shown, and fills the dialog
 * with the entry's text. When the player closes the dialog, it is dismissed and the caller's
 * callback runs. The flag update and the dialog run side by side, not one after the other.
 */
using System;
using UnityEngine;

public class FirstDesc {
    /// <summary>
    /// Indexed directly by the integer value of `eFirstDescID`, so the order of the 20 entries must
    /// match that enum. An id whose integer value is 20 or more, or negative, throws
    /// `IndexOutOfRangeException` in `ShowFirstDesc`. Each entry pairs its dialog text with the
    /// `USER_FLAGS` value sent to the server when that dialog is shown. Adding a help screen means
    /// appending an entry here at the position of its new enum value.
    /// </summary>
    public static readonly sFirstDescItem[] _itemList = new sFirstDescItem[] {
        // 邂逅任务
        new sFirstDescItem(){    // 邂逅任务とは？
                     // Messages are joined from literal lines with "\n" breaks.
                     // `NGUIFontColorTag.red` opens a coloured run that NGUI's "[-]" tag closes,
                     // so each red prefix in this table is followed later in the same message by a
                     // "[-]".
                     title =       "■关于邂逅任务■",
                     message =     "新任务已开启！去邂逅新的伙伴吧！"
                                  +"\n任务过关的话，就会增加能成为新伙伴的角色哦！"
                                  +"\n\n"+NGUIFontColorTag.red+"如果能成为伙伴的话，"
                                  +"\n或许会比其他伙伴更强！？[-]",
                     flag =        USER_FLAGS.READ_MEET_QUEST
                },
        // 任務一覧は？
        new sFirstDescItem(){
                     title =       "■关于任务■",
                     message =     "伙伴增加时，将会有新的任务开放！"
                                  +"\n"+NGUIFontColorTag.red+"任务过关的话，就能获取各式宝物或"
                                  +"\n特殊的奖励哦！[-]"
                                  +"\n\n逐渐增加伙伴，来完成任务吧！",
                     flag =        USER_FLAGS.READ_CHARA_QUEST
                },
        // 絆レベルは？
        new sFirstDescItem(){
                     title =       "■关于羁绊任务■",
                     message =     "伙伴的等级提升时，将会有新的任务开放！"
                                  +"\n任务过关的话，会加深与伙伴之间的羁绊，"
                                  +"\n"+NGUIFontColorTag.red+"伙伴的技能也会随之觉醒！？[-]",
                     flag =        USER_FLAGS.READ_LVUP_QUEST
                },
        // イベントガイドは？
        new sFirstDescItem(){
                     title =       "■关于新手引导■",
                     message =     "当故事中的重要人物成为伙伴时，"
                                  +"\n会开放特别的任务。"
                                  +"\n"+NGUIFontColorTag.red+"锁链故事过关时，"
                                  +"\n可能会有好事发生！？[-]"
                                  +"\n\n任务的开放条件可以在菜单的"
                                  +"\n故事一览中查看。",
                     flag =        USER_FLAGS.READ_CHAIN_QUEST
                },
        // レイダー一覧
        new sFirstDescItem(){
                     title =       "■关于魔神袭来■",
                     message =     "游戏中，黑之军团的强大将领"
                                  +"\n『魔神』也会侵袭过来哟。"
                                  +"\n与好友齐心协力，去击败魔神吧！"
                                  +"\n\n"+NGUIFontColorTag.red+"※详细请看活动信息！[-]",
                     flag =        USER_FLAGS.READ_RAID_SYSTEM
                },
        // 限界突破
        new sFirstDescItem(){
                     title =       "■关于突破界限■",
                     message =     "使用与基础卡片相同的卡片作为素材"
                                  +"\n合成之后，会突破原有的界限哦！"
                                  +"\n"+NGUIFontColorTag.red+"突破了界限的角色，"
                                  +"\n最高等级会有所提升！[-]"
                                  +"\n另外，HP和ATK也会在突破界限时得到提升"
                                  +"\n属性会进一步提升！",
                     flag =        USER_FLAGS.READ_LIMIT_BREAK
                },
        // 武器進化
        new sFirstDescItem(){
                     title =       "■关于武器进化■",
                     message =     "将武器进化卡片作为合成的素材，"
                                  +"\n让被选为基础卡片的伙伴进行武器进化吧！"
                                  +"\n\n"+NGUIFontColorTag.red+"进行武器进化的同时，能力最大值也会提高！"
                                  +"\n还会附加特殊的能力！？[-]"
                                  +"\n试着探索角色与武器间最强的组合吧！",
                     flag =        USER_FLAGS.READ_WEAPON_EVOLVE
                },
        // 武器強化
        new sFirstDescItem(){
                     title =       "■关于武器强化■",
                     message =     "将武器进化卡片作为合成的素材，"
                                  +"\n强化伙伴的武器吧！"
                                  +"\n\n・武器强化存在成功率，所以有时候也会失败"
                                  +"\n・只要成功，攻击伤害等就会提升！"
                                  +"\n・使用多张一起合成后，可以提高成功率", 
                     flag =        USER_FLAGS.READ_WEAPON_REINFORCE
                },
        // 連撃技
        new sFirstDescItem(){
                    title =         "■■",
                    message =       string.Empty,
                    flag =          USER_FLAGS.READ_CHAIN_COMBO
                },
        // ショップ
        new sFirstDescItem(){
                     title =       "■关于商店■",
                     message =     "在商店中，可以买到精灵石或恢复道具"
                                  +"\n哦！"
                                  +"\n\n请在公告中查找商品优惠信息。", 
                     flag =         USER_FLAGS.READ_SHOP_GUIDE
                },
        // 思い出
        new sFirstDescItem(){
                     title =       "■关于故事一览■",
                     message =     NGUIFontColorTag.red+"至今发生过的故事情节，"
                                  +"\n均可回放观看哦！[-]"
                                  +"\n\n也可以确认未开放任务的必要条件，"
                                  +"\n或查看活动的结果。",
                     flag =        USER_FLAGS.READ_SCENARIO_GUIDE 
                },
        // プレイヤーレベル
        new sFirstDescItem(){
                     title =       "■玩家升级■",
                     message =     "玩家经验值积累到一定程度之后，"
                                  +"\n玩家等级会提升！"
                                  +"\n\n"+NGUIFontColorTag.red+"等级提升之后，AP将全部恢复！[-]"
                                  +"\n还有，AP最大值和团队COST"
                                  +"\n以及最大好友数会增加。",
                     flag =        USER_FLAGS.READ_USER_LVUP
                },
        // NakamaP
        new sFirstDescItem(){
                     title =       "■关于聊天■",
                     message =     NGUIFontColorTag.red+"使用聊天室，来增进沟通吧！[-]"
                                  +"\n除了可在官方群组上与其他玩家交流，"
                                  +"\n也可以建立自己的群组，与好友交流哦。",
                     flag =        USER_FLAGS.READ_NAKAMAP 
                },
        // 幸運の指輪
        new sFirstDescItem(){
                     title =       "■关于戒指交换所■",
                     message =     "可使用幸运戒指交换稀有级卡片或"
                                  +"\n宝物哦！"
                                  +"\n\n"+NGUIFontColorTag.red+"幸运戒指可在卖出稀有级以上的卡片"
                                  +"\n时获取。[-]",
                     flag =         USER_FLAGS.READ_FORTUNE_RING 
                },
        // 一括ダウンロード
        new sFirstDescItem(){
                     title =       "■关于一键下载■",
                     message =     "事先下载游戏数据，"
                                  +"\n可减少联机通讯，让游戏进行得更顺畅。",
                     flag =        USER_FLAGS.READ_DATA_DOWNLOAD 
                },
        // 100％突破
        new sFirstDescItem(){
                     title =       "■武器强化的成功率■",
                     message =     "成功率超过100%时，可针对超出的部分，"
                                  +"\n汇总进行强化！"
                                  +"\n\n※例如，成功率为２００％的话"
                                  +"\n请务必分2次强化武器！",
                     flag =        USER_FLAGS.READ_WEAPON_REIN_OVER_100
                },
        // 超気合の実
        new sFirstDescItem(){
                     title =       "■关于超气合果实■",
                     message =     "使用超气合之果后，"
                                  +"\n可在不消耗魂力，攻击力提升的状态下，"
                                  +"\n全力进行攻击！",
                     flag =        USER_FLAGS.READ_SUPER_GUTS
                },
        
        // 邂逅イベント
        new sFirstDescItem(){
                     title =       "■关于邂逅物语■",
                     message =     "这是能体验到与已成为伙伴的角色间邂逅情节"
                                  +"\n的任务！"
                                  +"\n\n"+NGUIFontColorTag.red+"过关时，伙伴的技能也会随之觉醒！？[-]",
                     flag =        USER_FLAGS.READ_MEET_EVENT
                },

        // 復活の実
        new sFirstDescItem(){
                     title =       "■关于复活果实■",
                     message =     NGUIFontColorTag.red+"游戏结束时使用的话，"
                                  +"\n可当场复活哦！[-]"
                                  +"\n被强敌打败时，"
                                  +"\n就放胆地使用看看吧！",
                     flag =         USER_FLAGS.READ_REVIVAL_ITEM
                },
        // 武器锻造
         new sFirstDescItem(){
                     title =       "■关于武器锻造■",
                     message =     "将武器锻造的阿卡那作为合成材料"
                                  +"\n将选为base的同伴武器进行锻造吧!"
                                  +"\n锻造武器后武器会具有ability哦![-]"
                                  +"\n\n但进行武器锻造后之前的ability"
                                  +"\n会消失，请注意!",
                     flag =        USER_FLAGS.READ_WEAPON_SMELT
                },
    };

        static Action<DP_RESULT> vf;
        /// <summary>
        /// `resultCallBack` is invoked unconditionally when the dialog closes, so it must not be
        /// null, or closing throws `NullReferenceException`. The method returns as soon as the
        /// dialog is set up. The callback is the only signal that the player has dismissed it.
        /// </summary>
        public static void ShowFirstDesc(System.Action resultCallBack, eFirstDescID id, GameObject parent, bool resetPosition)
        {
            // The panel prefab is loaded from Resources by path and added under `parent`. Each
            // call creates a new instance, so calling twice stacks two dialogs.
            GameObject inst = NGUITools.AddChild(parent, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            inst.name = "Panel_Common";

            //通信アイコン
            SequenceManager.ShowProgressIcon(true);
            // Sent before the dialog is filled in and not awaited. The lambda ignores the result
            // and only hides the progress icon, so the dialog shows and closes the same way
            // whether or not the flag update succeeds.
            DataManager.accessor.updateUserFlag((DP_RESULT res) =>
            {
                SequenceManager.ShowProgressIcon(false);
            },
            _itemList[(int)id].flag);

            // With `resetPosition` the panel first moves to the world origin. The local z of -5
            // below is applied in both cases, so only x and y depend on this flag.
            if (resetPosition)
            {
                inst.transform.position = Vector3.zero;
            }
            var pos = inst.transform.localPosition;
            pos.z = -5.0f;
            inst.transform.localPosition = pos;
            var dialog = inst.GetComponent<PanelCommonDialog>();
            // Close handler. It plays the touch sound, dismisses the panel, then calls the
            // caller's callback, so the callback runs after the dismiss has started.
            dialog.SetCommonDialog(ret =>
            {
                // `dialog` comes from `GetComponent` and is null if the prefab lacks
                // `PanelCommonDialog`. In that case this assertion reports it and the return skips
                // both the dismiss and the callback.
                DebugUtils.Assert(dialog != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                if (dialog == null) return;
                SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
                dialog.Dismiss(true);
                resultCallBack();
            },
            PanelCommonDialog.TitleType.TextOnly,
            _itemList[(int)id].title,
            _itemList[(int)id].message,
            true,
            false);

            // The OK label text comes from the localization table. It is set after
            // `SetCommonDialog` has built the dialog.
            dialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
        }
}
