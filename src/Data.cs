/*
 * Holds one public text value and has no behaviour of its own.
 */
namespace VLabGeneralAbility
{
  public class Data {
    public string someText;
}
}
