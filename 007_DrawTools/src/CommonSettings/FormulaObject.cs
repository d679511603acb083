/*
 * Formula contract: parse text, evaluate against a Hashtable of variables, and report variable
 * names.
 */
using System.Collections;

namespace CommonSettings
{
    interface FormulaObject
    {
        string parse(string s);
        double evaluate(Hashtable variables);
        bool nextIs(string s);
        ArrayList getVariableNames();
    }
}
