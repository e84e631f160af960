// Stand-in for the app store's purchases: nothing is bought; only a test's own call can mark a product bought.
using System.Collections.Generic;

public static class Store {
  internal static HashSet<string> bought = new HashSet<string>();

  public static bool IsBought(string product) {
    return bought.Contains(product);
  }
}
