namespace ModelSuite {
    /**
     * Model Meta Data API
     * e.g.) content API/STATUS
     */
    public sealed class MetaDataModel {

        /**
         * API STATUS
         */
        public enum Status {
            /* not found*/
            NONE						= 0,
            WAIT						= 1,

            /* oK */
            SUCCESS						= 10000,
            LOGIN_BONUS					= 10100,

            MAINTENANCE					= 20000,
            TRANSFERRED_USER			= 20001,

            SERVER_INFO_UNKNOWN			= 30000,
            SERVER_INFO_UPDATE			= 30001,
            SERVER_INFO_REVIEW			= 30002,

            /* server error*/
            ERROR						= 40000,
            ERROR_UUID_EXISTED			= 40005,
            ERROR_UUID_NOT_EXISTED		= 40006,

            /* time out*/
            REQUEST_TIME_OUT			= 50000,

            /* status server error*/
            ERROR_UNKNOWN				= 90000,
            ERROR_NETWORK				= 90001,
            ERROR_CONNECTION			= 90002,
            ERROR_PARSE					= 90003
                
        }

        /// <summary>
        /// Starts at 0 (NONE) and holds the server's "status" or one of the local 5xxxx/9xxxx
        /// codes.
        /// </summary>
        public int		 statusCode;
        public object	 rawData;
        public string	 api;		// e.g.) path/api						
    }

}
