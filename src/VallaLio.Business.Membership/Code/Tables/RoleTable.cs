namespace VallaLio.Business.Membership.Code.Tables {
	using VallaLio.Seed.CodeTable;

	/// <summary>Tabla de roles</summary>
	/// <remarks>Los roles están relacionados directamente con el tipo de los actores de las actividades</remarks>
	public class RoleTable : CodeTable {

		/// <summary>Rol de desarrollador de soporte</summary>
		public readonly CodeItem VallaLioCrew = new CodeItem {Code = "VallaLio.IT.Crew", Name = "Desarrollador VallaLio"};

		/// <summary>Rol de responsable del host</summary>
		public readonly CodeItem VallaLioManagement = new CodeItem {Code = "VallaLio.Management", Name = "Administración VallaLio"};

		/// <summary>Rol de gestor de la plataforma</summary>
		public readonly CodeItem VallaLioSupport = new CodeItem {Code = "VallaLio.IT.Support", Name = "Soporte de VallaLio"};

		/// <summary>Rol de comercial</summary>
		public readonly CodeItem VallaLioCommerce = new CodeItem {Code = "VallaLio.Commerce", Name = "Comercial de VallaLio"};

		/// <summary>Rol de administrador de la membership</summary>
		public readonly CodeItem BusinessMembershipSysAdmin = new CodeItem {Code = CodeConst.Application.Membership.Code + ".SysAdmin", Name = "Administrador de la Membership"};
		}
	}
