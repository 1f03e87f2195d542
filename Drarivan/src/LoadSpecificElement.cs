/*
 * Two delegate shapes that build an object from a string dictionary or one string.
 */
using System.Collections.Generic;

public delegate object LoadSpecificElement(Dictionary<string, string> otherElements);
public delegate object LoadSpecificElementSimple(string element);
