/*
 * Local user model for PromotionNewNeighbour that returns newNeighbourData as its main key.
 */
using QuabeRex;

public class PromotionNewNeighbourUserModel : PromotionLocalUserModelBase {
    public override string GetMainKey() {
        return "newNeighbourData";
    }
}
