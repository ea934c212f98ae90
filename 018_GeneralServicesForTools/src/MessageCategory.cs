/*
 * Names a group of message mnemonics; ToString returns that name wherever the group is shown as
 * text.
 */
using System;
using System.Collections.Generic;

namespace GeneralServicesForTools
{
    public class MessageCategory
    {
        public String CategoryName;
        public List<String> MessagesList;

        public override string ToString()
        {
            return CategoryName;
        }
    }

}
