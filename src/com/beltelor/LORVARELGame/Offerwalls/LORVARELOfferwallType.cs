/*
 * Names the two offerwall kinds the game can tell apart.
 */
namespace com.beltelor.LORVARELGame.Offerwalls {
  public enum LORVARELOfferwallType { StartApp, Kidoz }
}
