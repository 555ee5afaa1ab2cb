/*
 * Shows a popup that previews a map location object. On init it takes the object's master data
 * from key 999 of the init arguments, has the map manager render custom parts into the popup
 * image's render texture, and shows the object's name. When the close animation ends, the map
 * manager removes the fitting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FittingRoom : PopupWindowBase
{
    private MapLocationObjectMasterData _Data = null;

    [SerializeField] private RawImage _image = null;
    [SerializeField] private Text _name = null;

    //初期化処理
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // Without init data there is nothing to preview, so the popup closes itself at once.
        if (initData == null) {
            CloseAndDestroy();
            return;
        }
        _Data = (MapLocationObjectMasterData)initData[999];

        TakeRenderTexture();
    }

    protected override void OnCloseAnimationEnd()
    {
        base.OnCloseAnimationEnd();

        if (MapManager.instance != null) {
            MapManager.instance.RemoveFitting();
        }
    }

    private void TakeRenderTexture()
    {
        if (_Data == null || _image == null || MapManager.instance == null) {
            return;
        }

        MapManager.instance.FittingCustomParts(_Data, _image.texture as RenderTexture);

        _name.text = _Data.name;
    }
}
