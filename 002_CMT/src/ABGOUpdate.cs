using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// AssetBundleのちょっとしたアップデート
/// </summary>
public class ABGOUpdate
{
}
