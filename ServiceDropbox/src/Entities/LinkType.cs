namespace Service.Dropbox.Entities
{
    /// <summary>
    /// Дополнительный тип публикации.
    /// </summary>
    public enum LinkType
    {
        /// <summary>
        /// Публичная ссылка на страницу.
        /// </summary>
        PublicUrlPage = 1,

        /// <summary>
        /// Публичная ссылка на картинку.
        /// </summary>
        PublicUrlDirect = 2,

        /// <summary>
        /// Приватная ссылка на страницу.
        /// </summary>
        PrivateUrlPage = 3,

        /// <summary>
        /// Приватная ссылка на картинку.
        /// </summary>
        PrivateUrlDirect = 4
    }
}
