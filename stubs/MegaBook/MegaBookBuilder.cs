// Stand-in for MegaBook (MegaBookBuilder, global namespace), the page-turning 3D book: it keeps its
// sizes, page objects and page position; pages turn at once and no mesh is built or drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One page of the book; obj carries the page's renderer.</summary>
public class MegaBookPage
{
    public GameObject obj;
}

public class MegaBookBuilder : MonoBehaviour
{
    public int NumPages = 1;
    public float pageWidth = 1f;
    public float pageLength = 1f;
    public float turntime = 1f;
    /// <summary>The page the book shows.</summary>
    public float page;
    /// <summary>The page being turned to; equal to page once the turn is over (here at once).</summary>
    public float Flip;
    public List<MegaBookPage> pages = new List<MegaBookPage>();

    /// <summary>Makes one page object (with a renderer) per page, replacing those made before.</summary>
    public void BuildPageMeshes()
    {
        foreach (MegaBookPage p in pages) Destroy(p.obj);
        pages.Clear();
        for (int i = 0; i < NumPages; i++)
        {
            GameObject obj = new GameObject("Page" + i);
            obj.transform.parent = transform;
            obj.AddComponent<MeshRenderer>();
            pages.Add(new MegaBookPage { obj = obj });
        }
    }

    public void SetPage(float val, bool force)
    {
        page = val;
        Flip = val;
    }

    public void NextPage()
    {
        SetPage(page + 1f, false);
    }
}
