/*
 * Keeps one static list, sized 512, of running animations that AppAnimationBase joins on Play and
 * leaves on Stop or destroy; Execute advances the list by a delta, and Initialize disables the
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSetting : SingletonMonoBehaviour<AnimationSetting>
{
    protected override void Initialize()
    {
        enabled = false;
    }

    protected override void Release()
    {
        m_PlayingAnimationList.Clear();
    }

    public void Execute(float deltaTime)
    {
        m_PlayingAnimationList.Execute(deltaTime);
    }

    static AppExecuteList m_PlayingAnimationList = new AppExecuteList(512);

    public static void AddAnimation(AppAnimationBase anime)
    {
        m_PlayingAnimationList.Add(anime);
    }
    public static void RemoveAnimation(AppAnimationBase anime)
    {
        m_PlayingAnimationList.Remove(anime);
    }
}
