/*
 * Stores and reads back a user's authentication token through two stored procedures, keyed by the
 * pair of the token record's random Id and the user's UserNum. GravarTokenAutenticacao writes the
 * token; ObterTokenAutenticacaoPorChaveComposta returns it, or null when the repository returns no
 * record.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using Dapper;
using TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;

namespace TalvoTro.Aplicacao.Servicos.Autenticacao
{
    public class UsuarioTokenServico : BaseServico, IUsuarioTokenServico
    {
        private readonly IUsuarioTokenRepositorio _iUsuarioTokenRepositorio;

        public UsuarioTokenServico(IUsuarioTokenRepositorio iUsuarioTokenRepositorio,
            INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico)
        {
            _iUsuarioTokenRepositorio = iUsuarioTokenRepositorio;
        }

        public async Task GravarTokenAutenticacao(DadosParametrosTokenDTO dadosParametrosTokenDTO, string token)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("@IdUserToken", dadosParametrosTokenDTO.Id);
            // UserNum.Value throws if UserNum is null; records from
            // UsuarioServico.ObterDadosUsuarioParaToken have passed a check that it is set.
            dynamicParameters.Add("@UserNum", dadosParametrosTokenDTO.UserNum.Value);
            dynamicParameters.Add("@Token", token);

            await _iUsuarioTokenRepositorio.GravarAtualizarTokenAutenticacao("SP_GravarAtualizarToken_API", dynamicParameters);
        }

        public async Task<string> ObterTokenAutenticacaoPorChaveComposta(string idUserToken, int userNum)
        {
            var dynamicParameters = new DynamicParameters();

            dynamicParameters.Add("@IdUserToken", idUserToken);
            dynamicParameters.Add("@UserNum", userNum);

            var dadosTokenDTO = await _iUsuarioTokenRepositorio.ObterTokenAutenticacaoPorChaveComposta("SP_ObterAutenticacao_API", dynamicParameters);

            // The same Id and UserNum pair used when writing must be passed to find the token.
            return dadosTokenDTO?.Token;
        }
    }
}
