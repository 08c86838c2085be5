namespace Dressup
{
    /// <summary>
    /// 서브 카테고리 타입
    /// </summary>
    public enum DressupSubCategory
    {
        /// <summary>
        /// Default is 0, so an unset field reads as no sub category.
        /// </summary>
        Default,  // 기본 (해당 없음)
        Fan,      // 부채
        Other     // 기타
    }
}
