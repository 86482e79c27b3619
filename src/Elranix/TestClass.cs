/*
 * Declares TestClass, a plain data type with two int fields and a list of its own type. Also
 * declares TestClassLiteral, an ILiteral whose methods all return null.
 */
using System;
using System.Collections.Generic;

namespace Elranix
{
  public class TestClass
  {
    public int x;
    public int y;

    public List<TestClass> list;

  }

  public class TestClassLiteral : ILiteral
  {
    public TestClassLiteral() {
    }

    public Token Solve()
    {
      return null;
    }

    public Token Property(Token token)
    {
      return null;
    }

    public Token Index(Token token)
    {
      return null;
    }

    public Token Assignment(Token token)
    {
      return null;
    }
  }
}
