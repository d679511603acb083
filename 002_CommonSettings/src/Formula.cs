/*
 * Turns an infix formula string into an evaluable tree in two stages. ToPrefix lowercases the text
 * and rewrites it in prefix order, using a right-to-left operator stack ranked by OperatorValue.
 * The constructor then gives the prefix text to whichever of the seven node kinds accepts its
 * first token, and that node parses the rest recursively. evaluate runs the tree against a table
 * of variable values, and getVarableNames lists each variable name once.
 */
using System;
using System.Collections;


   namespace CommonSettings
   {

      public class Formula
      {
         /// <summary>
         /// Root of the parse tree. It stays null when forceErrors is false and no node kind
         /// accepted the text, and evaluate reports that case.
         /// </summary>
         FormulaObject formula = null;

         /// <summary>
         /// With forceErrors false, an empty formula leaves the tree null, and text left over after
         /// the root is ignored; with forceErrors true, both cases throw. A first token no node
         /// accepts, and any error from ToPrefix, throws either way.
         /// </summary>
         public Formula(String formulaString, bool forceErrors)
         {
            formula = null;
            formulaString = ToPrefix(formulaString);
            formulaString = formulaString.Trim();
            FormulaObject fo1 = new Add();
            FormulaObject fo2 = new Subtract();
            FormulaObject fo3 = new Multiply();
            FormulaObject fo4 = new Divide();
            FormulaObject fo5 = new Power();
            FormulaObject fo6 = new Variable();
            FormulaObject fo7 = new Value();
            // Uses the same candidate order the nodes use for their operands, so the first token
            // chooses the root; in "+ a * b 2", the root is the addition.
            if (fo1.nextIs(formulaString))
            {
               formulaString = fo1.parse(formulaString);
               formula = fo1;
            }
            else if (fo2.nextIs(formulaString))
            {
               formulaString = fo2.parse(formulaString);
               formula = fo2;
            }
            else if (fo3.nextIs(formulaString))
            {
               formulaString = fo3.parse(formulaString);
               formula = fo3;
            }
            else if (fo4.nextIs(formulaString))
            {
               formulaString = fo4.parse(formulaString);
               formula = fo4;
            }
            else if (fo5.nextIs(formulaString))
            {
               formulaString = fo5.parse(formulaString);
               formula = fo5;
            }
            else if (fo6.nextIs(formulaString))
            {
               formulaString = fo6.parse(formulaString);
               formula = fo6;
            }
            else if (fo7.nextIs(formulaString))
            {
               formulaString = fo7.parse(formulaString);
               formula = fo7;
            }
            else if (formulaString.Equals(""))
            {
               if (forceErrors)
                  throw new Exception("Unexpected end of formula");
            }
            else
               throw new Exception("Unknown token during parse [" + formulaString[0] + "]");
            if (!(formulaString.Trim().Equals("")))
               if (forceErrors)
                  throw new Exception("Unexpected remaining formula");

         }

         public double evaluate(Hashtable variables)
         {
            if (formula == null) throw new Exception("Formula not parsed");
            return formula.evaluate(variables);
         }

         /// <summary>
         /// Requires a parsed tree. Keeps the first occurrence of each name in order, so
         /// ["a","b","a"] becomes ["a","b"]; the Hashtable only records names already seen.
         /// </summary>
         public ArrayList getVarableNames()
         {
            ArrayList l = formula.getVariableNames();    // Can still have repeated names
            Hashtable h = new Hashtable();
            ArrayList l2 = new ArrayList();
            for (int i = 0; i < l.Count; i++)
            {
               if (!h.ContainsKey(l[i].ToString()))
               {
                  h.Add(l[i].ToString(), l[i].ToString()); // Remember that variable's name 
                  l2.Add(l[i].ToString());                 // and add it to the list of unique names
               }
            }
            return l2;
         }


         /// <summary>
         /// Scans from the last character to the first, prepending each operand to retVal and
         /// holding operators on a stack, so the result puts each operator first. For "a+b*2": "2"
         /// and "b" are prepended and "*" is pushed. Then "+" (rank 1) is below "*" (rank 2), so
         /// "*" is popped to give "* b 2 " and "+" is pushed. After "a" is prepended, the final
         /// flush gives "+ a * b 2 " with a trailing space.
         /// </summary>
         public static String ToPrefix(String input)
         {
            // Lowercasing makes "A" and "a" the same variable. Characters that still fall outside
            // a to z fail as unknown tokens.
            input = input.ToLower();
            Stack stack = new Stack();
            String retVal = "";
            for (int x = input.Length - 1; x >= 0; x--)
            {
               if (input[x] == '/' || input[x] == '*' || input[x] == '+' || input[x] == '-' || input[x] == '^')
               {
                  // An operator whose rank is equal to or above the stack top is pushed without
                  // popping. In "a-b+c" both operators stay stacked, and the flush yields "+ - a b
                  // c", which is (a-b)+c.
                  if (stack.Count > 0)
                  {
                     // The top may be ")", which ranks 5, so any operator inside a group enters
                     // the popping loop, which stops at once on the ")".
                     int stackValue = OperatorValue(stack.Peek().ToString()[0]);

                     // Ranks come from OperatorValue: "-" and "+" share a rank, "*" ranks below "/".
                     if (OperatorValue(input[x]) < stackValue)
                     {
                        while (stack.Count > 0)
                        {
                           // Stops at ")" so that operators belonging to an enclosing group are
                           // not flushed, and at an operator that does not rank above this one.
                           if (!(stack.Peek().Equals(")")) && OperatorValue(stack.Peek().ToString()[0]) > OperatorValue(input[x]))
                           {
                              retVal = stack.Pop().ToString() + " " + retVal;
                           }
                           else
                              break;
                        }

                        stack.Push("" + input[x]);
                     }
                     else
                     {
                        stack.Push("" + input[x]);

                     }
                  }
                  else
                  {
                     stack.Push("" + input[x]);

                  }

               }
               else if (input[x] == '(')
               {
                  // Because scanning is reversed, the matching ")" was pushed earlier; everything
                  // above it is emitted, and the ")" is discarded. With no ")" on the stack, Peek
                  // on the empty Stack throws InvalidOperationException, which is reported as a
                  // missing ")".
                  try
                  {
                     while (!stack.Peek().ToString().Equals(")"))
                     {
                        retVal = stack.Pop().ToString() + " " + retVal;
                     }
                     stack.Pop();
                  }
                  catch (Exception)
                  {
                     throw new Exception("Missing ) in formula");
                  }
               }
               else if (input[x] == ')')
               {
                  stack.Push("" + input[x]);
               }

               else if (input[x] == '0' ||
                            input[x] == '1' ||
                            input[x] == '2' ||
                            input[x] == '3' ||
                            input[x] == '4' ||
                            input[x] == '5' ||
                            input[x] == '6' ||
                            input[x] == '7' ||
                            input[x] == '8' ||
                            input[x] == '9')
               {
                  // Collects the whole number backwards, digits and dots together, as in "12.5".
                  // The inner loop overshoots by one, so x++ lets the outer x-- land on the
                  // character before the number.
                  String temp = "";
                  while (x >= 0 && (input[x] == '0' ||
                                      input[x] == '1' ||
                                      input[x] == '2' ||
                                      input[x] == '3' ||
                                      input[x] == '4' ||
                                      input[x] == '5' ||
                                      input[x] == '6' ||
                                      input[x] == '7' ||
                                      input[x] == '8' ||
                                      input[x] == '9' ||
                                      input[x] == '.'))
                  {
                     temp = input[x] + temp;
                     x--;
                  }
                  x++;
                  retVal = temp + " " + retVal;
               }

               else if (input[x] == 'a' ||
                        input[x] == 'b' ||
                        input[x] == 'c' ||
                        input[x] == 'd' ||
                        input[x] == 'e' ||
                        input[x] == 'f' ||
                        input[x] == 'g' ||
                        input[x] == 'h' ||
                        input[x] == 'i' ||
                        input[x] == 'j' ||
                        input[x] == 'k' ||
                        input[x] == 'l' ||
                        input[x] == 'm' ||
                        input[x] == 'n' ||
                        input[x] == 'o' ||
                        input[x] == 'p' ||
                        input[x] == 'q' ||
                        input[x] == 'r' ||
                        input[x] == 's' ||
                        input[x] == 't' ||
                        input[x] == 'u' ||
                        input[x] == 'v' ||
                        input[x] == 'w' ||
                        input[x] == 'x' ||
                        input[x] == 'y' ||
                        input[x] == 'z')
               {
                  // A name is entered from its last character, which must be a letter. "_" is
                  // taken only once the scan is inside a name, so "a_b" is one name, while a
                  // trailing "_" reaches the unknown-token branch.
                  String temp = "";
                  while (x >= 0 && (input[x] == 'a' ||
                                      input[x] == 'b' ||
                                      input[x] == 'c' ||
                                      input[x] == 'd' ||
                                      input[x] == 'e' ||
                                      input[x] == 'f' ||
                                      input[x] == 'g' ||
                                      input[x] == 'h' ||
                                      input[x] == 'i' ||
                                      input[x] == 'j' ||
                                      input[x] == 'k' ||
                                      input[x] == 'l' ||
                                      input[x] == 'm' ||
                                      input[x] == 'n' ||
                                      input[x] == 'o' ||
                                      input[x] == 'p' ||
                                      input[x] == 'q' ||
                                      input[x] == 'r' ||
                                      input[x] == 's' ||
                                      input[x] == 't' ||
                                      input[x] == 'u' ||
                                      input[x] == 'v' ||
                                      input[x] == 'w' ||
                                      input[x] == 'x' ||
                                      input[x] == 'y' ||
                                      input[x] == 'z' ||
                                      input[x] == '_'))
                  {
                     temp = input[x] + temp;
                     x--;
                  }
                  x++;
                  retVal = temp + " " + retVal;
               }
               else if (input[x] == ' ')
               {
                  //do nothing
               }
               else
               {
                  throw new Exception("UNKNOWN token");
               }
            }
            // Moves the remaining operators to the front of the result. Any ")" left over had no
            // "(" and is dropped without error.
            while (stack.Count > 0)
            {
               if (!(stack.Peek().Equals(")")))
               {
                  retVal = stack.Pop().ToString() + " " + retVal;
               }
               else
               {
                  stack.Pop();
               }
            }
            return retVal;

         }

         /// <summary>
         /// "^" ranks highest among operators at 4. ")" returns 5 so that a stacked ")" can be
         /// ranked. Any other character throws.
         /// </summary>
         public static int OperatorValue(char value)
         {
            switch (value)
            {
               case '-':
               case '+':
                  return 1;
               case '*':
                  return 2;
               case '/':
                  return 3;
               case '^':
                  return 4;
               case ')':
                  return 5;
               case '(':
                  return 6;
               default:
                  throw new Exception("Unknown Operator");
            }
         }

      }



   }
