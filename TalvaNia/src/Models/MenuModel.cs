/*
 * Menu entry read from JSON that nests through Submenu (stMenu), with Grupo and Ordem as numbers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalvaNia.Models
{
    public class MenuModel
    {
        [JsonProperty("nome")]
        public string Nome { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("grupo")]
        public int Grupo { get; set; }
        [JsonProperty("ordem")]
        public int Ordem { get; set; }
        [JsonProperty("stMenu")]
        public List<MenuModel> Submenu { get; set; }

        /// <summary>
        /// A delegate with no JsonProperty mapping, unlike the fields above.
        /// </summary>
        public Action ActionCommand { get; set; }
    }
}
