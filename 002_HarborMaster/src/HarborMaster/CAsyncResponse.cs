namespace HarborMaster
{
    /// <summary>
    /// The base class for async responses.
    /// </summary>
    public class CAsyncResponse
    {
        /// <summary>
        /// Fixed at construction; there is no setter.
        /// </summary>
        private string m_Name;
        
        public CAsyncResponse()
        {
        }

        public CAsyncResponse(string _name)
        {
            this.m_Name = _name;
        }
        
        /// <summary>
        /// The name of the response.
        /// </summary>
        public string name
        {
            get
            {
                return this.m_Name;
            }
        }
    }
}
