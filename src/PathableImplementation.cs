using UnityEngine;
using System.Collections.Generic;

public class PathableImplementation
{

    private GameObject m_ObjectWithPaths;
    private PathDefinition[] m_PathDefs;
    private int m_NumPaths = 0;
    private GameObject m_PathsOrigin;
    private PathLocale m_Locale = null;

    /// <summary>
    /// CentreHub is always stored here with value None. That None is the sentinel that ends every
    /// upward walk through this dictionary.
    /// </summary>
    private Dictionary<PathLocation, PathLocation> m_HubAssociations = new Dictionary<PathLocation, PathLocation>();		// Dictionary of (Destination) -> Hub. The Destination is the same for each path. to get to a Hub, you specify the same EndLoc. This means that the end loc for each path along a hub pathway must be agreed, and each path defined as pointing towards that hub as EndLoc
    private Dictionary<PathLocation, GameObject> m_HubPoints = new Dictionary<PathLocation, GameObject>(); // Dictionary of (Hub) -> Destination gameobject marker.
	/// <summary>
	/// The index is the position of the hub's list in m_LocationsOnHubs. It is assigned in the
	/// order hubs are first referenced, so None gets index 0 once CentreHub is associated.
	/// </summary>
	private Dictionary<PathLocation, int> m_HubIndices = new Dictionary<PathLocation, int>();	// Dictionary of (Hub) -> Index into Destinations array and Locations array. Each index is the start of a sublist in the Destinations list and in the Locations list, containing all the Destinations/Locations pointing to that hub.
	private List<List<PathLocation>> m_LocationsOnHubs = new List<List<PathLocation>>();				// List of lists, one list for each hub, containing all the Locations pointing towards that hub

    public PathableImplementation()
    {
    }

    public PathableImplementation GetPathImplementation()
    {
        return this;
    }

    public int GetNumPaths()
    {
        return m_NumPaths;
    }

    public PathDefinition GetPath(int index)
    {
        // Negative indices are not guarded and throw.
        return index < m_NumPaths ? m_PathDefs[index] : null;
    }

    public PathLocale GetLocale()
    {
        return m_Locale;
    }

    public void SetLocale(PathLocale locale)
    {
        m_Locale = locale;
    }

    public PathDefinition GetPath(string strName)
    {
        foreach (PathDefinition def in m_PathDefs)
        {
            if (def.Name == strName)
            {
                return def;
            }
        }
        return null;
    }

    public PathDefinition GetPath(PathLocation loc)
    {
        foreach (PathDefinition def in m_PathDefs)
        {
            if (def.EndLocation == loc)
            {
                return def;
            }
        }
        return null;
    }

    public List<PathDefinition> GetPaths(PathLocation loc)
    {
        List<PathDefinition> listPaths = new List<PathDefinition>();
        foreach (PathDefinition def in m_PathDefs)
        {
            if (def.EndLocation == loc)
            {
                listPaths.Add(def);
            }
        }
        return listPaths;
    }

    public Vector3 GetPathsOrigin()
    {
        return (m_PathsOrigin != null) ? m_PathsOrigin.transform.position : Vector3.zero;
    }

    public PathDefinition GetPathWithNearestEnd(Vector3 vPos)
    {
        PathDefinition NearestPath = null;
        // The sentinel is a squared distance of 1e12, so ends farther than 1e6 units away are
        // never chosen. With no paths the result is null.
        float fSqrNearestDist = 1e12F;
        foreach (PathDefinition def in m_PathDefs)
        {
            Vector3 vEndPos = def.GetEndPosition();
            Vector3 vToPos = vEndPos - vPos;
            float fSqrDist = vToPos.sqrMagnitude;
            if (fSqrDist < fSqrNearestDist)
            {
                fSqrNearestDist = fSqrDist;
                NearestPath = def;
            }
        }
        return NearestPath;
    }

    public int GetNumHubs()
    {
        return m_HubPoints.Count;
    }

    public PathLocation GetRandomLocation(PathLocation referenceloc, PathFlags excludeflags)
    {
        PathLocation loc = PathLocation.None;

        List<PathLocation> liststarts = new List<PathLocation>();

        // ExcludeReferencePoint is tested as a single bit. The remaining bits are passed on to the
        // location flag check.
        bool bExcludeReferencePoint = (((int)excludeflags) & ((int)PathFlags.ExcludeReferencePoint)) != 0;

        // Candidates are every associated location, hubs included. None is never a key here, but
        // the check below guards against it anyway.
        foreach (PathLocation start in  m_HubAssociations.Keys)
        {
            if (bExcludeReferencePoint && (start == referenceloc))
            {
                continue;
            }

            // check if this is in the exclude list
            if (NavigationPath.AreAnyLocationFlagsSet(start, excludeflags))
            {
                continue;
            }

            // disregard none destinations
            if (start == PathLocation.None)
            {
                continue;
            }

            liststarts.Add(start);
        }

        int count = liststarts.Count;
        if (count > 0)
        {
            int index = FGRandom.GetRandomIntExcludingMax(count);
            loc = liststarts[index];
        }
        return loc;
    }

    public PathLocation GetRandomLocationOnSameHub(PathLocation referenceloc, PathFlags excludeflags)
    {
        PathLocation loc = PathLocation.None;
        PathLocation hub;
        List<PathLocation> listsuitablelocs;

        List<PathLocation> liststarts = new List<PathLocation>();
        bool bExcludeReferencePoint = (((int)excludeflags) & ((int)PathFlags.ExcludeReferencePoint)) != 0;

        if (NavigationPath.IsHubLocation(referenceloc))
        {
            hub = referenceloc;

            listsuitablelocs = GetLocationsForHub(hub);

            if (!bExcludeReferencePoint)
            {
                liststarts.Add(hub);
            }
        }
        else
        {
            // Throws if referenceloc is neither a hub nor an associated location.
            hub = m_HubAssociations[referenceloc];

            listsuitablelocs = GetLocationsForHub(hub);
            liststarts.Add(hub);
        }

        // Repeats the lookup above with the same inputs, so if the list was null it stays null,
        // and is taken as empty below.
        if (listsuitablelocs == null)
        {
            if (NavigationPath.IsHubLocation(referenceloc))
            {
                hub = referenceloc;

                listsuitablelocs = GetLocationsForHub(hub);
                if (!bExcludeReferencePoint)
                {
                    liststarts.Add(hub);
                }
            }
            else
            {
                hub = m_HubAssociations[referenceloc];

                listsuitablelocs = GetLocationsForHub(hub);
                liststarts.Add(hub);
            }
        }

        if (listsuitablelocs == null)
        {
            listsuitablelocs = new List<PathLocation>();
        }

        // add to the list
        foreach (PathLocation start in  listsuitablelocs)
        {
            if (bExcludeReferencePoint && (start == referenceloc))
            {
                continue;
            }

            // check if this is in the exclude list
            if (NavigationPath.AreAnyLocationFlagsSet(start, excludeflags))
            {
                continue;
            }

            liststarts.Add(start);
        }

        int count = liststarts.Count;
        if (count > 0)
        {
            int index = FGRandom.GetRandomIntExcludingMax(count);
            loc = liststarts[index];
        }
        return loc;
    }

    public PathLocation GetRandomDirectlyConnectedHub(PathLocation referenceloc)
    {
        PathLocation loc = PathLocation.None;
        PathLocation hub;

        List<PathLocation> liststarts = new List<PathLocation>();

        hub = (NavigationPath.IsHubLocation(referenceloc)) ? referenceloc : m_HubAssociations[referenceloc];

        List<PathLocation> listsuitablelocs = GetLocationsForHub(hub) ?? new List<PathLocation>();

        // For CentreHub this yields None, which is skipped. Every other hub contributes its parent
        // as a candidate, alongside its child hubs.
        PathLocation prevhub = m_HubAssociations[hub];
        if (prevhub != PathLocation.None)
        {
            liststarts.Add(prevhub);
        }

        // add to the list
        foreach (PathLocation start in listsuitablelocs)
        {
            if (NavigationPath.IsHubLocation(start))
            {
                liststarts.Add(start);
            }
        }

        int count = liststarts.Count;
        if (count > 0)
        {
            int index = FGRandom.GetRandomIntExcludingMax(count);
            loc = liststarts[index];
        }
        return loc;
    }

    public List<PathStep> TraceRoute(PathLocation locfrom, PathLocation locto)
    {
        List<PathStep> route = new List<PathStep>();

        // trivial case
        if (locfrom == locto)
        {
            return route;
        }

        bool bHubFrom = NavigationPath.IsHubLocation(locfrom);
        bool bHubTo = NavigationPath.IsHubLocation(locto);

        // A location with no association maps to None. The route between None and a real hub then
        // depends on GetHubSequence finding None at the top of the chain.
        PathLocation hubfrom = (bHubFrom) ? locfrom : GetHubLocation(locfrom);
        PathLocation hubto = (bHubTo) ? locto : GetHubLocation(locto);

        // add a step from the starting point to the source hub
        if (!bHubFrom)
        {
            // A non-hub start goes out along its own path, against the path's direction, to reach
            // its hub. That is why this step is true and the final step is false.
            route.Add(new PathStep(locfrom, true));
        }

        if (hubfrom != hubto)
        {
            AddRouteBetweenHubs(hubfrom, hubto, route);
        }

        // add a step from the destination hub to the end location
        if (!bHubTo)
        {
            route.Add(new PathStep(locto, false));
        }

        return route;
    }

    private void AddRouteBetweenHubs(PathLocation hubfrom, PathLocation hubto, List<PathStep> route)
    {
        // trivial case
        if (hubfrom == hubto)
        {
            return;
        }

        // try and build a list of hubs between the source and the destination
        bool bReverseSequence;
        List<PathLocation> hubsequence = new List<PathLocation>();
        // Only chains that run from one hub up to the other are found. Two sibling hubs under
        // different parents, neither an ancestor of the other, yield no route, and nothing is
        // added to it.
        if (GetHubSequence(hubfrom, hubto, hubsequence))
        {
            // we have a sequence of hubs from the source hub to the destination hub
            bReverseSequence = false;
        }
        else
        {
            // try build a list of hubs from the destination, back to the source
            hubsequence.Clear();
            if (GetHubSequence(hubto, hubfrom, hubsequence))
            {
                // we have a sequence of hubs from the destination hub back to the source hub. Mark it as needing to be built backwards
                bReverseSequence = true;
            }
            else
            {
                // something is wrong
                return;
            }
        }

        // the paths need to be reversed when specified in the complete route if the sequence is not being built in reverse
        bool bReversePaths = !bReverseSequence;

        AddRouteFromConnectedLocationSequence(hubsequence, bReverseSequence, bReversePaths, route);
    }

    private bool GetHubSequence(PathLocation hubfrom, PathLocation hubto, List<PathLocation> hubsequence)
    {
        // Both hubfrom and its parent are added before the loop, so a found sequence always holds
        // at least two entries. For A -> B -> CentreHub, asking for A to CentreHub gives [A, B,
        // CentreHub].
        PathLocation hubthis = m_HubAssociations[hubfrom];
        hubsequence.Add(hubfrom);
        hubsequence.Add(hubthis);

        // Walks the parent chain upward from hubfrom: each hub maps to its parent hub, and
        // CentreHub maps to None. A hub missing from m_HubAssociations throws
        // KeyNotFoundException. On failure the list ends with None and the method returns false.
        while ((hubthis != PathLocation.None) && (hubthis != hubto))
        {
            hubthis = m_HubAssociations[hubthis];
            hubsequence.Add(hubthis);
        }
        return hubthis == hubto;
    }

    /// <summary>
    /// The last entry is never emitted, because it is the hub already reached. Forward over [A, B,
    /// C] emits A then B. Reverse emits B then A, since it starts at count - 2 and stops before
    /// index -1.
    /// </summary>
    private void AddRouteFromConnectedLocationSequence(List<PathLocation> locsequence, bool bReverseSequence, bool bReversePaths, List<PathStep> route)
    {
        int count = locsequence.Count;
        int k = 0;
        int j = count - 1;
        int inc = 1;
        if (bReverseSequence)
        {
            k = count - 2;
            j = -1;
            inc = -1;
        }

        for (int i = k; i != j; i += inc)
        {
            route.Add(new PathStep(locsequence[i], bReversePaths));
        }
    }

    public void FindPaths(GameObject ObjectWithPaths)
    {
        m_ObjectWithPaths = ObjectWithPaths;
        m_PathDefs = ObjectWithPaths.GetComponents<PathDefinition>();
        m_NumPaths = m_PathDefs.Length;

        CheckForDodgyPathPoints(ObjectWithPaths);

        ClearHubs();

        AnalyseHubs();

        // Positions from GetPathsOrigin fall back to the world origin when no CentreHub marker was
        // found.
        m_PathsOrigin = (m_HubPoints.ContainsKey(PathLocation.CentreHub)) ? m_HubPoints[PathLocation.CentreHub] : null;
    }

    void CheckForDodgyPathPoints(GameObject ObjectWithPaths)
    {
        foreach (PathDefinition def in m_PathDefs)
        {
            foreach (GameObject point in def.Points)
            {
                // Only the first out-of-range point is noticed, and it just stops the scan. The
                // hub analysis below runs regardless.
                Vector3 pos = point.transform.localPosition;

                // Check for boring, before even bothering with interesting, quality checks
                bool SensiblePositionCheck = ((pos[0] > -1000f) && (pos[0] < 1000f) && (pos[1] > -1500f) && (pos[1] < 1000f) && (pos[2] > -30f) && (pos[2] < 30f));

                if (!SensiblePositionCheck)
                    return;
            }
        }
    }

    public void ClearPaths()
    {
        m_PathDefs = null;
        m_NumPaths = 0;
        m_PathsOrigin = null;
    }

    void ClearHubs()
    {
        m_HubPoints.Clear();
        m_HubAssociations.Clear();
        m_HubIndices.Clear();
        m_LocationsOnHubs.Clear();
    }

    int AnalyseStartPoints(List<GameObject> startlist, Dictionary<PathLocation, GameObject> startmap)
    {
        int numstartpoints = 0;
        foreach (PathDefinition def in m_PathDefs)
        {
            int numpoints = def.Points.Count;
            if (numpoints > 0)
            {
                GameObject point1 = def.Points[0];

                // add first point to startlist if it's not already there
                if (!startlist.Contains(point1))
                {
                    startlist.Add(point1);
                    numstartpoints++;
                }

                // all paths pointing at the hub 'CentreHub' ignoring the 'assumed hub'
                PathLocation end = def.EndLocation;

                // Only the first path per end location records its start point. Later paths to the
                // same end are ignored here.
                if (!startmap.ContainsKey(end) && NavigationPath.IsDestinationLocation(end))
                {
                    startmap.Add(end, point1);
                }
            }
        }
        return numstartpoints;
    }

    GameObject DeduceCentrePoint(Dictionary<PathLocation, GameObject> startmap)
    {
        GameObject centrepoint = null;
        foreach (var pair in startmap)
        {
            PathLocation loc = pair.Key;
            if (NavigationPath.GetAssumedHub(loc) == PathLocation.CentreHub)
            {
                centrepoint = pair.Value;
                break;
            }
        }
        return centrepoint;
    }

    List<PathLocation> FindNonCentreHubs(Dictionary<PathLocation, GameObject> startmap)
    {
        List<PathLocation> nonChdends = new List<PathLocation>();
        foreach (var pair in startmap)
        {
            PathLocation loc = pair.Key;
            if (NavigationPath.IsHubLocation(loc))
            {
                nonChdends.Add(loc);
            }
        }
        return nonChdends;
    }

    int AssociatePathsWithHubAndRemove(PathLocation hub, GameObject hubpoint, Dictionary<PathLocation, GameObject> startmap)
    {
        int numpathsbeingprocessed = 0;
        List<PathLocation> tmplist = new List<PathLocation>();
        foreach (var pair in startmap)
        {
            // Matching is by start-point object identity, so paths sharing a start GameObject are
            // grouped under one hub. Keys are collected first and removed afterwards, because
            // removing while enumerating would throw.
            if (pair.Value == hubpoint)
            {
                PathLocation loc = pair.Key;
                AssociateLocationWithHub(loc, hub);
                numpathsbeingprocessed++;
                tmplist.Add(loc);
            }
        }
        // remove from the startmap
        foreach (PathLocation loc in tmplist)
        {
            startmap.Remove(loc);
        }
        return numpathsbeingprocessed;
    }

    /// <summary>
    /// The order of steps matters. CentreHub must be associated before any hub lookups, because
    /// each later hub is only processed once it has itself been associated as a location of an
    /// earlier hub.
    /// </summary>
    void AnalyseHubs()
    {
        // process all paths known about ... locale defns can contain counts
        int numpathsbeingprocessed = m_PathDefs.Length;
        if (numpathsbeingprocessed == 0)
        {
            return;
        }

        // check to see how many paths are starting (i.e not ending) on the same point

        int numstartpoints = 0;
        List<GameObject> startlist = new List<GameObject>();

        // map of all start points to which hub
        Dictionary<PathLocation, GameObject> startmap = new Dictionary<PathLocation, GameObject>();

        numstartpoints = AnalyseStartPoints(startlist, startmap);

        // the central destination, i.e. the central element of the maze but not necessarily the central
        // location of the spatial representation. All paths must end at this location (or perhaps
        // one of the others which is assumed to lead to this destination) regardless of direction,
        // hence the idea of the assumed hub

        AssociateLocationWithHub(PathLocation.CentreHub, PathLocation.None);

        // With a single shared start point, every destination belongs directly to CentreHub and no
        // sub-hubs are built.
        if (numstartpoints == 1)
        {
            // simple situation, there is one and only one start point but not necessarily in the
            // centre of the maze space

            m_HubPoints.Add(PathLocation.CentreHub, startlist[0]);

            foreach (var pair in startmap)
            {
                AssociateLocationWithHub(pair.Key, PathLocation.CentreHub);
            }


            return;
        }

        // hmmm ... two or more start points, need to work out which is the centre

        // the centre of the maze is assumed to lead to the central hub (location)
        GameObject hubpoint = DeduceCentrePoint(startmap);
        // If no destination assumes CentreHub, the hub tables keep only CentreHub -> None, and
        // m_PathsOrigin stays null.
        if (null == hubpoint)
        {
            return;
        }

        // yay! we have the main hub/location (CentreHub)
        int countleft = numpathsbeingprocessed;

        // get a list of the other locations which can be paths (i.e. are not instances of PathLocationEnds)
        List<PathLocation> nonChdends = FindNonCentreHubs(startmap);

        m_HubPoints.Add(PathLocation.CentreHub, hubpoint);

        countleft -= AssociatePathsWithHubAndRemove(PathLocation.CentreHub, hubpoint, startmap);

        // countleft starts at the path count but is reduced per destination key. Duplicate end
        // locations are collapsed in startmap, so countleft may never reach zero. The bBeenThere
        // check is what ends the loop in that case.
        while (countleft > 0)
        {
            // for the remaining destination points, in order, see if points of teleportation are associated
            // with it ... a point of teleportation is a hub

            bool bBeenThere = false;
            // A hub qualifies only once it is a key in m_HubAssociations, meaning an earlier pass
            // associated it under a parent hub. Hubs are therefore discovered breadth-first
            // outward from the centre. After a hub is processed the loop breaks, so removing from
            // nonChdends does not disturb the enumeration.
            foreach (PathLocation hub in nonChdends)
            {
                if (m_HubAssociations.ContainsKey(hub))
                {
                    bBeenThere = true;

                    // we have another hub, for which we've associated one or more paths of teleportation from another hub,
                    // identified the start point of the path and added the info to this other hub
                    PathDefinition pathdef = GetPath(hub);

                    // The hub's marker is the end point of the path leading to it. Destinations
                    // whose paths start at that same point belong to the hub.
                    GameObject newhubpoint = pathdef.GetEndPoint();
                    m_HubPoints.Add(hub, newhubpoint);

                    countleft -= AssociatePathsWithHubAndRemove(hub, newhubpoint, startmap);

                    // remove the current hub from the list
                    nonChdends.Remove(hub);
                    break;
                }
            }

            // no further hub could be processed
            if (!bBeenThere)
            {
                break;
            }
        }

    }

    /// <summary>
    /// Adding the same loc twice overwrites its hub association but appends a duplicate entry to
    /// the hub's list. The old hub's list is never pruned, so reassigning a location leaves it in
    /// both lists.
    /// </summary>
    void AssociateLocationWithHub(PathLocation loc, PathLocation hub)
    {
        m_HubAssociations[loc] = hub;
        if (!m_HubIndices.ContainsKey(hub))
        {
            // need to create a list of locations for the hub now we're referencing it
            int index = m_HubIndices.Count;
            m_HubIndices[hub] = index;
            m_LocationsOnHubs.Add(new List<PathLocation>());
            m_LocationsOnHubs[index].Add(loc);
        }
        else
        {
            // add the destination to the hub list
            int index = m_HubIndices[hub];
            m_LocationsOnHubs[index].Add(loc);
        }
    }

    List<PathLocation> GetLocationsForHub(PathLocation hub)
    {
        List<PathLocation> listlocations = null;
        if (m_HubIndices.ContainsKey(hub))
        {
            int index = m_HubIndices[hub];
            listlocations = m_LocationsOnHubs[index];
        }
        return listlocations;
    }

    public PathLocation GetHubLocation(PathLocation loc)
    {
        PathLocation hub = PathLocation.None;
        if (m_HubAssociations.ContainsKey(loc))
        {
            hub = m_HubAssociations[loc];
        }
        return hub;
    }

}
