using System.ServiceModel.Activation;



namespace VallaLio.Business.Membership.Helper {
	using VallaLio.Seed.Adapter;
	using VallaLio.Seed.Dependency;
	using VallaLio.Seed.Dependency.Unity;
	using VallaLio.Seed.Logging;
	using VallaLio.Seed.NLayer.Data;
	using VallaLio.Seed.Serialize;
	using VallaLio.Seed.Validator;

	public static class UnityBootstrapping {

		/// <summary>Flag que indica que ha sido inicializado el contexto espefícico</summary>
		static bool initialized;

		/// <summary>Objeto cerrojo sincronizador de hilos</summary>
		static readonly object ThisLock = new object();
		public static void Initialize() {

			// Fast path without taking the lock; a second check inside the lock is still required
			// because the unlocked read can miss a concurrent initialization.
			if (initialized) return;

			// utilizamos un cerrojo para asegurar que sólo hay una instancia de la inicialización en todo l aplicación
			lock (ThisLock) {

				// Another thread may have finished initialization while this one waited on the
				// lock, so the work must not be repeated.
				if (initialized) return;

				// The container provider must be set first, because every following factory
				// resolves its provider from this container.
				DiContainerFactory.SetProvider(new UnityDiContainerProvider());

				// solicitamos a la fábrica una referencia al contenedor de dependencia
				IDiContainer container = DiContainerFactory.DiContainer();

				// inicializamos la fábrica del type adapter
				TypeAdapterFactory.SetProvider(container.Resolve<ITypeAdapterProvider>());

				// inicializamos la fábrica del logger
				LoggerFactory.SetProvider(container.Resolve<ILoggerProvider>());

				// inicializamos la fábrica del validator
				EntityValidatorFactory.SetProvider(container.Resolve<IEntityValidatorProvider>());

				// inicializamos la fábrica del serializador
				SerializerFactory.SetProvider(container.Resolve<ISerializerProvider>());

				// si hay un inicializador del contexto
				if (container.IsRegistered<IDataInitializer>("MembershipContext")) {
					// resolvemos el inicialidor de contexto y lo configuramos
					IDataInitializer contextInitializer = container.Resolve<IDataInitializer>("MembershipContext");
					// The context initializer runs only when it is registered under the name
					// "MembershipContext"; otherwise it is skipped silently.
					contextInitializer.Configure();
				}

				// porque sólo queremos una instancia inicializada
				initialized = true;
			} // fin lock(ThisLock)
		} // fin inicializatio

	} // fin UnityBootstrapping
} // fin namespace
