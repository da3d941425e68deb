using QuabeRex;

namespace QuabeRex
{
    /// <summary>
    /// Implementers get both old and new permission states in one call.
    /// </summary>
    public interface MTCheatListener {

        /// @brief 승인 여부가 변경되었을 때 호출.
        /// @param beforeAuthorized 변경되기 전 승인 여부.
        /// @param newAuthorized 새로 승인되었는지 여부.
		void OnAuthorChanged(bool beforeAuthorized, bool newAuthorized);
    }

}
