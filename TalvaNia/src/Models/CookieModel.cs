/*
 * Carries one cookie's fields and renders them as a cookie header string.
 */
namespace TalvaNia.Models
{
    public class CookieModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public string Expires { get; set; }
        public bool HttpOnly { get; set; }
        public bool Secure { get; set; }

        /// <summary>
        /// Starts with Name=Value and appends only the attributes that are set, each after a
        /// semicolon with a space after its equals sign: Name "a", Value "b", Domain "x", HttpOnly
        /// true gives "a=b;Domain= x;HttpOnly". Null Path or Expires and false flags are left out,
        /// and a null Name or Value gives an empty side of the equals sign.
        /// </summary>
        public override string ToString()
        {
            string valor = this.Name + "=" + this.Value;

            if (this.Domain != null)
            {
                valor = valor + ";Domain= " + this.Domain;
            }
            if (this.Path != null)
            {
                valor = valor + ";Path= " + this.Path;
            }
            if (this.Expires != null)
            {
                valor = valor + ";Expires= " + this.Expires;
            }
            if (this.HttpOnly)
            {
                valor = valor + ";HttpOnly";
            }
            if (this.Secure)
            {
                valor = valor + ";Secure";
            }
            return valor;
        }
    }
}
