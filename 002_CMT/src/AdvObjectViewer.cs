/*
 * Manages scenario objects by integer id. CreateNewObject instantiates one object per id from a
 * prefab, gives it the base canvas and order, and keeps it in m_ObjectList; a repeated id returns
 * the existing object. Every other call looks the object up by id and forwards to it, doing
 * nothing when the id is absent. Requested layers are clamped to 0–4 above the base order.
 * Anchored placement uses the text frame width from SetTextFrameSize. Deletion defers to a
 * coroutine while a fade runs, but the list entry is removed at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class AdvObjectViewer : MonoBehaviour
{
    [SerializeField] private GameObject m_ObjectSrcPrefab = null;
    private static string EFFECT_FILE_PATH { get { return "Prefabs/Effects/"; } }

    /// <summary>
    /// Range a requested layer is clamped to before it is added to m_BaseSortingOrder.
    /// </summary>
    private const int MIN_SORTING_ORDER = 0;
    private const int MAX_SORTING_ORDER = 4;

    /// <summary>
    /// Width serves as the screen width for Left and Right anchor offsets; height moves the whole
    /// viewer up.
    /// </summary>
    private int m_TextFrameWidth;
    private int m_TextFrameHeight;

    [SerializeField] private CanvasOrderList.CanvasKind m_BaseCanvasKind = CanvasOrderList.CanvasKind.UI;
    [SerializeField] private int m_BaseSortingOrder = 25;

    /// <summary>
    /// Searched linearly and the first match wins; null entries are skipped by every loop.
    /// </summary>
    private List<AdvObject> m_ObjectList = new List<AdvObject>();



    public void SetTextFrameSize(int width, int height)
    {
        m_TextFrameWidth = width;
        m_TextFrameHeight = height;
        gameObject.transform.localPosition = new Vector3(0.0f, m_TextFrameHeight, 0.0f);
    }

    private AdvObject CreateNewObject(int objectId)
    {
        AdvObject advObject = null;
        advObject = SearchObject(objectId);
        // A repeated id reuses the existing object, so LoadChara and LoadEffect with the same id
        // act on one object.
        if (advObject != null) return advObject;

        if (m_ObjectSrcPrefab == null) return null;
        var newObject = Instantiate(m_ObjectSrcPrefab, Vector3.zero, Quaternion.identity, gameObject.transform);
        if (newObject == null) return null;

        advObject = newObject.GetComponent<AdvObject>();
        if (advObject == null) return null;

        advObject.SetObjectId(objectId);
        // New objects start at the base order with no layer added.
        advObject.SetDefaultLayer(m_BaseCanvasKind, m_BaseSortingOrder);
        m_ObjectList.Add(advObject);

        return advObject;
    }

    private AdvObject SearchObject(int objectId)
    {
        var count = m_ObjectList.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_ObjectList[i] == null) continue;
            if (m_ObjectList[i].m_ObjectId == objectId)
            {
                return m_ObjectList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 立ち絵ロード
    /// </summary>
    /// <param name="objectId">ID</param>
    /// <param name="path">AssetBundlePath</param>
    /// <param name="sprName">Sprite名</param>
    public void LoadChara(int objectId, string path, string sprName)
    {
        var advObject = CreateNewObject(objectId);
        if (advObject == null) return;
        advObject.LoadSprite(path, sprName);
    }

    /// <summary>
    /// 立ち絵削除
    /// </summary>
    /// <param name="objectId"></param>
    public void DeleteChara(int objectId)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        // Stopping the load first keeps a pending sprite from landing on an object that is about
        // to be deleted.
        advObject.CancelLoadSprite();
        // フェード中なら終了を待つ
        if (advObject.IsPlayingFade)
        {
            // StartCoroutine runs WaitForFade up to its first yield while the object is still
            // listed, so the coroutine finds it. The entry is dropped right after, and the
            // callback's second Remove does nothing before Delete runs once the fade ends.
            StartCoroutine(WaitForFade(objectId, () => {
                m_ObjectList.Remove(advObject);
                advObject.Delete();
            }));
            m_ObjectList.Remove(advObject);
        }
        else
        {
            m_ObjectList.Remove(advObject);
            advObject.Delete();
        }
    }

    /// <summary>
    /// 立ち絵設定
    /// </summary>
    /// <param name="objectId"></param>
    /// <param name="anchor"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    public void SetChara(int objectId, AdvObject.ViewAnchor anchor, int x, int y, int w, int h)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        // Anchor first stores the frame width, size then recomputes the offset with it, and
        // position last applies the result.
        advObject.SetViewAnchor(anchor, m_TextFrameWidth);
        advObject.SetViewSize(new Vector2(w, h));
        advObject.SetViewPosition(new Vector3(x, y, 0.0f));
    }

    /// <summary>
    /// 立ち絵のForcus設定 (対象以外はForcus解除)
    /// </summary>
    /// <param name="objectId">キャラID　-1で全て</param>
    public void FocusChara(int objectId)
    {
        var count = m_ObjectList.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_ObjectList[i] == null) continue;

            // Any negative id focuses every object; otherwise the match is focused and every other
            // object is grayed and returned to its base order.
            if (objectId < 0 || m_ObjectList[i].m_ObjectId == objectId)
            {
                m_ObjectList[i].FocusOn();
            }
            else
            {
                m_ObjectList[i].FocusOff();
            }
        }
    }

    /// <summary>
    /// 立ち絵のForcus解除
    /// </summary>
    /// <param name="objectId">キャラID　-1で全て</param>
    public void UnFocusChara(int objectId)
    {
        var count = m_ObjectList.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_ObjectList[i] == null) continue;
            if (objectId < 0 || m_ObjectList[i].m_ObjectId == objectId)
            {
                m_ObjectList[i].FocusOff();
                // A specific id stops at its first match; a negative id continues through the
                // whole list.
                if (objectId >= 0) break;
            }
        }
    }

    /// <summary>
    /// 立ち絵フェード
    /// </summary>
    /// <param name="objectId"></param>
    /// <param name="isFadeOut">true=消す, false=浮かぶ</param>
    /// <param name="time"></param>
    public void CharaFade(int objectId, bool isFadeOut, float time)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        advObject.Fade(isFadeOut, time);
    }

    public void AllCharaFade(bool isFadeOut, float time)
    {
        // そもそも表示していない画像にダミーのフェード設定をしないように
        var objectList = m_ObjectList.Where(o => o != null && o.IsShowing == true);
        foreach (var obj in objectList)
        {
            obj.Fade(isFadeOut, time);
        }
    }

    /// <summary>
    /// 立ち絵移動
    /// </summary>
    /// <param name="objectId"></param>
    /// <param name="addX"></param>
    /// <param name="addY"></param>
    /// <param name="time"></param>
    public void CharaMove(int objectId, float addX, float addY, float time)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        advObject.Move(addX, addY, time);
    }

    /// <summary>
    /// 立ち絵スケール
    /// </summary>
    /// <param name="objectId">キャラID</param>
    /// <param name="scaleX">X</param>
    /// <param name="scaleY">Y</param>
    /// <param name="time">時間</param>
    public void CharaScale(int objectId, float scaleX, float scaleY, float time)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        advObject.Scale(scaleX, scaleY, time);
    }

    /// <summary>
    /// 立ち絵を反転
    /// </summary>
    /// <param name="objectId">キャラID</param>
    /// <param name="isFlip">反転するか</param>
    public void CharaFlip(int objectId, bool isFlip)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        advObject.Flip(isFlip);
    }

    /// <summary>
    /// 立ち絵を揺らす
    /// </summary>
    /// <param name="objectId">キャラID</param>
    /// <param name="quakeType">揺らし方</param>
    /// <param name="force">揺らす力</param>
    /// <param name="time">時間</param>
    /// <param name="count">回数</param>
    public void CharaQuake(int objectId, AdvQuakeAnimation.QuakeType quakeType, float force, float time, int count)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        advObject.Quake(quakeType, force, time, count);
    }

    /// <summary>
    /// 立ち絵の揺らしを停止する
    /// </summary>
    /// <param name="objectId">キャラID</param>
    public void CharaStopQuake(int objectId)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;

        advObject.StopQuake();
    }

    /// <summary>
    /// 立ち絵の描画レイヤー設定
    /// </summary>
    /// <param name="objectId">キャラID</param>
    /// <param name="layer">レイヤー</param>
    public void SetCharaLayer(int objectId, int layer)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;
        // Example with the default base of 25: layer 7 clamps to 4 and gives order 29, while layer
        // −2 gives 25.
        layer = AppUtils.CheckValueLimit(layer, MIN_SORTING_ORDER, MAX_SORTING_ORDER);
        advObject.SetDefaultSortingOrder(m_BaseSortingOrder + layer);
    }

    /// <summary>
    /// 立ち絵を前面に表示する
    /// </summary>
    /// <param name="objectId">キャラID</param>
    public void SetCharaOnFrontCanvas(int objectId)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;
        advObject.SetFrontCanvas();
    }

    /// <summary>
    /// キャンバスを前面に表示したものを解除する。
    /// </summary>
    /// <param name="objectId"></param>
    public void ResetCharaCanvas(int objectId)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;
        advObject.ResetCanvas();
    }

    /// <summary>
    /// エフェクト設定
    /// </summary>
    /// <param name="objectId">ID</param>
    /// <param name="effectFileName">プレハブ名</param>
    public void LoadEffect(int objectId, string effectFileName)
    {
        var advObject = CreateNewObject(objectId);
        if (advObject == null) return;
        // A missing prefab still leaves the created object in place, only without an effect.
        var effectPrefab = Resources.Load<GameObject>(EFFECT_FILE_PATH + effectFileName);
        if (effectPrefab != null)
        {
            var effectObject = Instantiate(effectPrefab);
            // A prefab without AppParticleRenderer yields null here, which AddEffect ignores.
            var effect = effectObject.GetComponent<AppParticleRenderer>();
            advObject.AddEffect(effect);
        }
        // Stays hidden until PlayEffect activates it.
        advObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// エフェクト再生
    /// </summary>
    /// <param name="objectId">ID</param>
    public void PlayEffect(int objectId)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;
        advObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// エフェクト位置設定
    /// </summary>
    /// <param name="objectId">ID</param>
    /// <param name="layer">レイヤー</param>
    /// <param name="anchor">表示基点</param>
    /// <param name="x">X</param>
    /// <param name="y">Y</param>
    public void SetEffect(int objectId, int layer, AdvObject.ViewAnchor anchor, float x, float y)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;
        // No size is set here, unlike SetChara, so the offset uses the object's current view size,
        // which is Vector2.one unless set earlier.
        advObject.SetViewAnchor(anchor, m_TextFrameWidth);
        advObject.SetViewPosition(new Vector3(x, y, 0.0f));
        layer = AppUtils.CheckValueLimit(layer, MIN_SORTING_ORDER, MAX_SORTING_ORDER);
        advObject.SetDefaultSortingOrder(m_BaseSortingOrder + layer);
    }

    /// <summary>
    /// エフェクトフェード
    /// </summary>
    /// <param name="objectId">ID</param>
    /// <param name="isFadeOut">true=消す, false=表示</param>
    /// <param name="time">時間</param>
    public void EffectFade(int objectId, bool isFadeOut, float time)
    {
        var advObject = SearchObject(objectId);
        if (advObject == null) return;
        advObject.FadeEffect(isFadeOut, time);
    }

    /// <summary>
    /// アニメーション時間をスキップする
    /// </summary>
    /// <param name="skipTime">スキップする時間</param>
    public void SkipTime(float skipTime)
    {
        if (skipTime == 0) return;
        for (int i = m_ObjectList.Count - 1; i >= 0; i--)
        {
            if (m_ObjectList[i] == null) continue;
            m_ObjectList[i].SkipTime(skipTime);
        }
    }

    public void AllClear()
    {
        // Objects already dropped by DeleteChara and waiting on a fade are not in the list; their
        // own coroutine deletes them.
        for (int i = m_ObjectList.Count - 1; i >= 0; i--)
        {
            if (m_ObjectList[i] == null) continue;
            m_ObjectList[i].Delete();
            m_ObjectList[i] = null;
        }
        m_ObjectList.Clear();
    }

    private IEnumerator WaitForFade(int objectId, Action callback)
    {
        AdvObject advObject = SearchObject(objectId);
        // If the id is no longer listed, the callback runs at once without waiting.
        if (advObject == null)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
        // Checked once per frame until neither the sprite fade nor the effect fade is running.
        while (advObject.IsPlayingFade)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }
}
