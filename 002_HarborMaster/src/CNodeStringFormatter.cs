/*
 * Fills {path} placeholders in a text with values read from a node graph. GetFormattedText finds
 * every placeholder and passes its dotted path to ParseExpression. ParseExpression steps from node
 * to node through input connections and reads the last segment as an input or output contact. The
 * value's text is then spliced back into the string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class CNodeStringFormatter
{
    /// <summary>
    /// A placeholder is a pair of braces around one or more segments of word characters or spaces,
    /// joined by dots, e.g. {Quest.Level}.
    /// </summary>
    public const string ValueRegex = @"(?<CompleteMatch>\{(?<Data>[\w\s]+(?:\.[\w\s]+)*)\})";

    public static string GetFormattedText(string rawText, CNode startNode)
    {        
        Regex dataregex = new Regex(ValueRegex);
        MatchCollection mc = dataregex.Matches(rawText);
        int alteredLength = 0;
        foreach (Match m in mc)
        {
            var dataString = m.Groups["Data"].Value;
            var value = ParseExpresstion(dataString, startNode);

            string toInsert;
            if (value != null)
            {
                toInsert = value.ToString();
            }
            else
            {
                toInsert = "<PATH NOT FOUND>";
            }

            // Match indexes refer to the original text, so the running length change shifts each
            // later match: replacing "{Level}" (7 chars) with "12" moves the next one by -5.
            int lengthDiff = toInsert.Length - m.Length;
            rawText = rawText.Remove(m.Index + alteredLength, m.Length);
            rawText = rawText.Insert(m.Index + alteredLength, toInsert);
            alteredLength += lengthDiff;
        }

        return rawText;
    }

    static object ParseExpresstion(string expr, CNode startNode)
    {
        string[] splitArray = expr.Split('.');
        return ParseExpression(splitArray, 0, startNode);
    }

    static object ParseExpression(string[] splitArray, int idx, CNode lastNode)
    {
        // Last segment: an input contact with that name takes precedence over an output contact.
        if ((splitArray.Length - 1) == idx)
        {
            CTypedNodeContact contact = lastNode.GetInput(splitArray[idx]) as CTypedNodeContact;
            if (contact != null)
                return contact.GetValueAsObject();

            CTypedNodeContact myOutContact = lastNode.GetOutput(splitArray[idx]) as CTypedNodeContact;
            if (myOutContact != null)
                return myOutContact.GetValueAsObject();

            return null;
        }
        else
        {
            CTypedNodeContact contact = lastNode.GetInput(splitArray[idx]) as CTypedNodeContact;
            // An intermediate segment must name an input contact, and the walk continues at the
            // start node of that contact's first connection.
            if (contact != null)
                return ParseExpression(splitArray, idx + 1, contact.Connections[0].StartNode);
        }

        return null;
    }
}
