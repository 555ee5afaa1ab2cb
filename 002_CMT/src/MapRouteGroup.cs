/*
 * Holds the routes under one group object and the single character that walks them. Init must run
 * before SetCharacter so RouteList is filled, and the custom-mode hooks hide the character and
 * later resume it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapRouteGroup : MonoBehaviour {

    [SerializeField]
    private Transform _charaRoot;

    [SerializeField]
    private int _charaSortingOrder;

    private MapCharacter _chara;
    private List<MapRoute> _routeList = new List<MapRoute>();

    public List<MapRoute> RouteList
    {
        get
        {
            return _routeList;
        }
    }

    public bool IsExistCharacter
    {
        get
        {
            return _chara != null;
        }
    }

    /// <summary>
    /// Only direct children are checked; MapRoute components further down are not collected.
    /// </summary>
    public void Init()
    {
        _routeList.Clear();
        foreach (Transform child in transform)
        {
            MapRoute route = child.GetComponent<MapRoute>();
            if(route != null)
            {
                _routeList.Add(route);
            }
        }
    }

    public void SetCharacter(MapCharacter chara)
    {
        if (chara == null)
        {
            return;
        }

        _chara = chara;

        // The integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be
        // picked.
        int index = Random.Range(0, RouteList.Count);
        _chara.transform.SetParent(_charaRoot);
        _chara.transform.localPosition = Vector3.zero;
        _chara.SetRoute(RouteList[index]);
        _chara.SetSortingOrder(_charaSortingOrder);
        _chara.Play();
    }

    public void OnBeginCustomMode()
    {
        if (_chara != null)
        {
            _chara.Hide();
        }
    }

    public void OnEndCustomMode()
    {
        if (_chara != null)
        {
            // The character's action is refreshed from its route before it is shown again.
            _chara.UpdateActionByMyRoute();
            _chara.Show();
        }
    }
}
