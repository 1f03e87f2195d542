/*
 * Data classes for a news payload: results holds a list of items, each with a title and desc.
 */
using System.Collections.Generic;

public class NewsResult
{
        public NewsResultItem results;
}


public class NewsResultItem
{
    public List<NewsResultItemNode> item;
}

public class NewsResultItemNode
{       
        public string title;
        public string desc;
}
