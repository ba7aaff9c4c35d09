/*
 * Scans an XML string left to right with one shared index. Each Read finds the next '<'…'>' pair,
 * stores the text between them as tagName and marks closing tags. For opening tags it also stores
 * the trimmed text that follows as content. Read(endingTag) lets a loop stop at a chosen closing
 * tag.
 */
using System;

[System.Serializable]
public class TinyXmlReader
{
    public string tagName;
    public bool isOpeningTag;
    public string content;
    string xmlString;
    
    int idx;

    public TinyXmlReader (string aXmlString)
    {
        xmlString = string.Empty;
        tagName = string.Empty;
        content = string.Empty;
        idx = 0;
        
        xmlString = aXmlString;
    }
    
    
    public virtual bool Read ()
    {
        idx = xmlString.IndexOf("<", idx);
        if (idx == -1)
        {
            return false;
        }
        idx = idx + 1;
        int endIdx= xmlString.IndexOf(">", idx);
        if (endIdx == -1)
        {
            return false;
        }
        tagName = xmlString.Substring(idx, endIdx - idx);
        // idx is left on the '>', so the next search and the content both start just past it;
        // attribute text or a trailing '/' stays in tagName.
        idx = endIdx;
        if (tagName.StartsWith("/"))
        {
            isOpeningTag = false;
            tagName = tagName.Remove(0, 1);
        }
        else
        {
            isOpeningTag = true;
        }
        // For opening tags, content is the trimmed text up to the next '<', or up to the end when
        // there is no later '<'.
        if(isOpeningTag)
        {
            int startIdx= xmlString.IndexOf("<", idx);
            if (startIdx == -1) startIdx = xmlString.Length;
            content =  xmlString.Substring(idx+1, startIdx-idx-1);
            content= content.Trim();
        }
        return true;
    }
    
    
    public virtual bool Read(string endingTag) 
    {
        bool read= Read();
        if((tagName == endingTag) & ( !isOpeningTag ))
        {
            read = false;
        }
        return read;
    }
}
