/*
 * Numeric error codes grouped by their leading three digits. For example, 40301 / 100 = 403
 * matches the Permission Denied heading, and 42401 and the 500xx values sit under the 424 and 500
 * headings. The unheaded 400xx block holds argument, lookup and state errors. NoError is zero.
 */
namespace FriendGraph
{
    public enum CSErrorCodes
    {
        /// <summary>
        /// -99 lies outside every five-digit block, so it cannot collide with any of the grouped
        /// codes below.
        /// </summary>
        UnknowError = -99,
        NoError = 0,

        /// <summary>
        /// This block is 40000 plus an index, running without gaps from 40001 to 40043.
        /// </summary>
        struct_error = 40001,
        email_error = 40002,
        preferred_username_error = 40003,
        name_error = 40004,
        keyword_error = 40005,
        from_size_error = 40006,
        user_not_found_error = 40007,
        iri_error = 40008,
        same_actor_iri_error = 40009,
        not_same_host = 40010,
        iri_not_found_error = 40011,
        not_group_iri_error = 40012,
        action_type_error = 40013,
        chat_type_error = 40014,
        not_unique_error = 40015,
        send_request_list_error = 40016,
        receive_request_list_error = 40017,
        list_error = 40018,
        need_update_data_not_found_error = 40019,
        group_max_member_num_error = 40020,
        not_uuid_error = 40021,
        instance_actor_already_exists_error = 40022,
        note_max_character_num_error = 40023,
        isused_error = 40024,
        update_isused_error = 40025,
        delete_user_error = 40026,
        target_not_friend_error = 40027,
        not_userIri_error = 40028,
        status_error = 40029,
        nickName_error = 40030,
        upload_error = 40031,
        image_not_exist_error = 40032,
        not_community_error = 40033,
        searchable_error = 40034,
        send_to_block_chat_error = 40035,
        no_target_from_public_error = 40036,
        note_type_error = 40037,
        filekeys_error = 40038,
        group_type_not_session_error = 40039,
        patch_session_error = 40040,
        authkey_not_found_error = 40041,
        session_check_error = 40042,
        timestemp_error = 40043,

        //--------- 40300's（Permission Denied) ------------

        group_permission_error = 40301,
        /// <summary>
        /// Continues the 403 block one step at a time, from 40302 to 40307.
        /// </summary>
        common_group_permission_error = 40302,
        session_group_permission_error = 40303,
        session_group_owner_permission_error = 40304,
        group_owner_permission_error = 40305,
        org_permission_error = 40306,
        category_permission_error = 40307,

        //--------- 424 Failed Depdency ------------
        activity_pub_error = 42401,
        other_instance_error = 42401,

        //--------- 500 Server Error ------------

        db_error = 50001,
        /// <summary>
        /// The 500 block runs without gaps from 50001 to 50012.
        /// </summary>
        serialize_error = 50002,
        url_parse_error = 50003,
        uuid_parse_error = 50004,
        db_create_data_error = 50005,
        prepare_create_data_error = 50006,
        array_error = 50007,
        unmarshal_error = 50008,
        aws_error = 50009,
        url_error = 50010,
        websocket_error = 50011,
        deep_copy_error = 50012,

    }
}
