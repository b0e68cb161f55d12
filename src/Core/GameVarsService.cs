/*
 * Stores named integer and float game variables in two dictionaries. The constructor seeds one
 * float value, and both getters throw KeyNotFoundException when the key is absent.
 */
namespace JALNERO.Core
{
  public class GameVarsService
  {
    private System.Collections.Generic.Dictionary<string, int> ints= new System.Collections.Generic.Dictionary<string, int>();
    private System.Collections.Generic.Dictionary<string, float> floats= new System.Collections.Generic.Dictionary<string, float>();
    public GameVarsService()
    {
      floats.Add("shipExplosionOverlap", 1.0F);
    }

    public int getInt(string key)
    {
      return ints[key];
    }

    public float getFloat(string key)
    {
      return floats[key];
    }
  }
}
