/*
 * Reads the integer account ID from the "aid" claim of a JWT string and keeps it in AccountID for
 * later reads.
 */
using System;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace eBill.ViewModels.Utilities
{
    public class TokenParser : ITokenParser
    {
        public int AccountID { get; private set; }
        public int ParseToken(string token)
        {
            var handler = new JwtSecurityToken(token);
            // First throws when there is no "aid" claim, and int.Parse throws on non-numeric text.
            // In either case AccountID keeps its previous value.
            AccountID = int.Parse(handler.Claims.First(claim => claim.Type == "aid").Value);
            return AccountID;
        }
    }
}
