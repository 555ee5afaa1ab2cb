/*
 * A node in a route graph whose neighbours are set in the Inspector. GetAllConnectedRoute walks
 * the graph recursively and passes one shared checked list down, so routes already gathered are
 * not added again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapRoute : MonoBehaviour {

    private enum RouteType
    {
        Normal,
        Relay,
    }

    [SerializeField]
    private int _routeId;

    [SerializeField]
    private RouteType _routeType;

    [SerializeField]
    private MapRoute[] _adjacentRoute;

    public int RouteId
    {
        get
        {
            return _routeId;
        }
    }

    public MapRoute[] AdjacentRoute
    {
        get
        {
            return _adjacentRoute;
        }
    }

    /// <summary>
    /// Example, a chain A–B–C starting from A: A gathers [A,B] and marks both; B adds only C; C
    /// finds nothing new and returns empty. The result is [A,B,C].
    /// </summary>
    public List<MapRoute> GetAllConnectedRoute(List<MapRoute> checkedRoute = null)
    {
        bool instant = false;
        List<MapRoute> route = new List<MapRoute>();
        if (checkedRoute == null)
        {
            checkedRoute = new List<MapRoute>();
        }
        if (!checkedRoute.Contains(this) && !route.Contains(this))
        {
            route.Add(this);
            instant = true;
        }
        for (int i = 0; i < _adjacentRoute.Length; i++)
        {
            if (!checkedRoute.Contains(_adjacentRoute[i]) && !route.Contains(_adjacentRoute[i]))
            {
                route.Add(_adjacentRoute[i]);
                instant = true;
            }
        }

        // Nothing new was found here, so the recursion stops.
        if (!instant)
        {
            return route;
        }

        checkedRoute.AddRange(route);

        for (int i = 0; i < _adjacentRoute.Length; i++)
        {
            var next = _adjacentRoute[i].GetAllConnectedRoute(checkedRoute);
            checkedRoute.AddRange(next);
            route.AddRange(next);
        }

        return route;
    }
}
